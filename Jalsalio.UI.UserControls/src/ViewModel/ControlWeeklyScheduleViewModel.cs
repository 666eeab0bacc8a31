/*
 * Holds one bool flag per weekday and the very short localized weekday labels for a weekly
 * schedule control. The labels are copied once from a new DisplayString in the constructor. All
 * members are plain auto-properties, so later changes raise no property-change notification from
 * this class.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;

namespace Jalsalio.UI.UserControls.ViewModel
{
    public class ControlWeeklyScheduleViewModel : ViewModelBase
    {
        public DisplayString DisplayString { get; private set; }

        /// <summary>
        /// Each flag stands for one weekday, Sunday through Saturday, and starts false; nothing in
        /// this class links the flags to the label properties.
        /// </summary>
        public bool OnSunday       { get; set; }
        public bool OnMonday       { get; set; }
        public bool OnTuesday      { get; set; }
        public bool OnWednesday    { get; set; }
        public bool OnThursday     { get; set; }
        public bool OnFriday       { get; set; }
        public bool OnSaturday     { get; set; }

        public string SundayVeryShort    { get; set; }
        public string MondayVeryShort    { get; set; }
        public string TuesdayVeryShort   { get; set; }
        public string WednesdayVeryShort { get; set; }
        public string ThursdayVeryShort  { get; set; }
        public string FridayVeryShort    { get; set; }
        public string SaturdayVeryShort  { get; set; }



        public ControlWeeklyScheduleViewModel()
        {
            DisplayString = new DisplayString();

            SundayVeryShort    = DisplayString.SundayVeryShort;
            MondayVeryShort    = DisplayString.MondayVeryShort;
            TuesdayVeryShort   = DisplayString.TuesdayVeryShort;
            WednesdayVeryShort = DisplayString.WednesdayVeryShort;
            ThursdayVeryShort  = DisplayString.ThursdayVeryShort;
            FridayVeryShort    = DisplayString.FridayVeryShort;
            SaturdayVeryShort  = DisplayString.SaturdayVeryShort;
        }
    }
}
