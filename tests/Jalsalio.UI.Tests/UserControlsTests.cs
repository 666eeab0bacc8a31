/*
 * Drives ControlInARowScheduleViewModel, TreeViewSubElementViewModel and DateTimePickerViewModel
 * through their properties and PropertyChanged events alone. The in-a-row tests check which AfterN
 * separators are on and the order they are announced in. The picker test traces 24-hour times into
 * the 12-hour hour list and the AM/PM index and back, then checks a month change on a late day.
 */
using System;
using System.Collections.Generic;
using Jalsalio.UI.UserControls.ViewModel;
using Xunit;

namespace Jalsalio.UI.Tests
{
    // The day, month and in-a-row pickers turn clicks into stored values inside their WPF controls;
    // what runs here is the view models beside them.
    public class UserControlsTests
    {
        [Fact]
        public void InARowScheduleSeparatesOnlyBetweenChosenOccurrences()
        {
            var vm = new ControlInARowScheduleViewModel { TheFirst = true, TheThird = true };
            // Only the first and third are chosen, so only the separator after the first is on;
            // nothing chosen follows the third.
            Assert.Equal(new[] { true, false, false, false }, new[] { vm.AfterFirst, vm.AfterSecond, vm.AfterThird, vm.AfterFourth });

            vm.TheLast = true;
            // Adding the last occurrence gives the third a later chosen one, so AfterThird turns
            // on too.
            Assert.Equal(new[] { true, false, true, false }, new[] { vm.AfterFirst, vm.AfterSecond, vm.AfterThird, vm.AfterFourth });
        }

        [Fact]
        public void ChoosingALaterOccurrenceAnnouncesTheEarlierSeparators()
        {
            var vm = new ControlInARowScheduleViewModel();
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.TheLast = true;

            // Choosing the last occurrence announces every separator before it, from the nearest
            // back to the first.
            Assert.Equal(new[] { "AfterFourth", "AfterThird", "AfterSecond", "AfterFirst" }, raised);
        }

        [Fact]
        public void ChoosingAnOccurrenceAnnouncesItsOwnSeparator()
        {
            var vm = new ControlInARowScheduleViewModel { TheLast = true };
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.TheSecond = true;

            // Choosing the second announces only the separators at or before it, AfterSecond then
            // AfterFirst.
            Assert.Equal(new[] { "AfterSecond", "AfterFirst" }, raised);
        }

        [Fact]
        public void ACopiedSubElementKeepsItsEstimateForWhenItIsChecked()
        {
            // The copy constructor takes the source's estimate, and checking the copy must not
            // reset it.
            var copy = new TreeViewSubElementViewModel(new TreeViewSubElementViewModel { EstimatedTime = TimeSpan.FromMinutes(5) });

            copy.IsChecked = true;

            Assert.Equal(TimeSpan.FromMinutes(5), copy.EstimatedTime);
        }

        [Fact]
        public void DateTimePickerSelectionAndTheStoredTimeRoundTrip()
        {
            var vm = new DateTimePickerViewModel();
            // The hour list runs 1..12 with an AM (0) / PM (1) choice.
            var cases = new[] { (new DateTime(2031, 1, 31, 15, 5, 0), 3, 1), (new DateTime(2031, 3, 1, 0, 59, 0), 12, 0), (new DateTime(2031, 3, 1, 12, 0, 0), 12, 1) };
            foreach (var (when, hour, pm) in cases)
            {
                vm.DateTime = when;
                // Year, month, day and minute indexes hold the values themselves, with no offset.
                Assert.Equal((when.Year, when.Month, when.Day, hour, when.Minute, pm), (vm.Year.Index, vm.Month.Index, vm.Day.Index, vm.Hour.Index, vm.Minute.Index, vm.PeriodOfDay.Index));
                Assert.Equal(when, vm.DateTime);
            }

            vm.DateTime = new DateTime(2031, 1, 31, 8, 0, 0);
            // Months[1] is February; 31 does not exist there in 2031, so the day becomes 28 and
            // the time 08:00 is kept.
            vm.Month = vm.Months[1];
            Assert.Equal(new DateTime(2031, 2, 28, 8, 0, 0), vm.DateTime);
        }
    }
}
