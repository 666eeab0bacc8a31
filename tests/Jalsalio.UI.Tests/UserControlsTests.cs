using System.Collections.Generic;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Xunit;

namespace Jalsalio.UI.Tests
{
    // The pickers themselves (DaysOfWeek, MonthsOfYear, ItemsInARow, the schedule controls) are WPF
    // controls; what runs here is their view models.
    public class UserControlsTests
    {
        [Fact]
        public void InARowScheduleSeparatesOnlyBetweenChosenOccurrences()
        {
            var vm = new ControlInARowScheduleViewModel { TheFirst = true, TheThird = true };
            Assert.Equal(new[] { true, false, false, false }, new[] { vm.AfterFirst, vm.AfterSecond, vm.AfterThird, vm.AfterFourth });

            vm.TheLast = true;
            Assert.Equal(new[] { true, false, true, false }, new[] { vm.AfterFirst, vm.AfterSecond, vm.AfterThird, vm.AfterFourth });
            Assert.Equal("First", vm.First);
            Assert.Equal((int)ItemInARowEnum.Last, ListEntry.ValueLast);
        }

        [Fact]
        public void ChoosingALaterOccurrenceAnnouncesTheEarlierSeparators()
        {
            var vm = new ControlInARowScheduleViewModel();
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.TheLast = true;

            Assert.Equal(new[] { "AfterFourth", "AfterThird", "AfterSecond", "AfterFirst" }, raised);
        }
    }
}
