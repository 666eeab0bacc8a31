/*
 * Supplies localized weekday labels to a days-of-week control. Short forms and plural full names
 * are copied once from a new DisplayString in the constructor, and Values starts as an empty
 * collection of System.DayOfWeek. The labels are plain auto-properties, so reassigning them raises
 * no notification, while the ObservableCollection reports changes to Values itself.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using System;
using System.Collections.ObjectModel;

namespace Jalsalio.UI.UserControls.ViewModel
{
    public class DaysOfWeekViewModel : ViewModelBase
    {
        public DisplayString DisplayString { get; private set; }

        public String MondayShort { get; set; }
        public String TuesdayShort { get; set; }
        public String WednesdayShort { get; set; }
        public String ThursdayShort { get; set; }
        public String FridayShort { get; set; }
        public String SaturdayShort { get; set; }
        public String SundayShort { get; set; }


        /// <summary>
        /// The full-day properties hold the plural forms; e.g. Monday gets
        /// DisplayString.MondayPlural, not a singular name.
        /// </summary>
        public String Monday { get; set; }
        public String Tuesday { get; set; }
        public String Wednesday { get; set; }
        public String Thursday { get; set; }
        public String Friday { get; set; }
        public String Saturday { get; set; }
        public String Sunday { get; set; }

        /// <summary>
        /// Created empty in the constructor; nothing in this class adds or removes days.
        /// </summary>
        public ObservableCollection<DayOfWeek> Values { get; set; }

        public DaysOfWeekViewModel()
        {
            DisplayString    = new DisplayString();
            Values           = new ObservableCollection<DayOfWeek>();
            MondayShort      = DisplayString.MondayShort;
            TuesdayShort     = DisplayString.TuesdayShort;
            WednesdayShort   = DisplayString.WednesdayShort;
            ThursdayShort    = DisplayString.ThursdayShort;
            FridayShort      = DisplayString.FridayShort;
            SaturdayShort    = DisplayString.SaturdayShort;
            SundayShort      = DisplayString.SundayShort;
            Monday           = DisplayString.MondayPlural;
            Tuesday          = DisplayString.TuesdayPlural;
            Wednesday        = DisplayString.WednesdayPlural;
            Thursday         = DisplayString.ThursdayPlural;
            Friday           = DisplayString.FridayPlural;
            Saturday         = DisplayString.SaturdayPlural;
            Sunday           = DisplayString.SundayPlural;
        }
    }
}
