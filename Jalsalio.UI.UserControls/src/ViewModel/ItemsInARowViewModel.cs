/*
 * Holds the localized ordinal labels first to fourth and last, each copied once from a new
 * DisplayString with one space in front, plus an empty collection of integers.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using System;
using System.Collections.ObjectModel;

namespace Jalsalio.UI.UserControls.ViewModel
{
    public class ItemsInARowViewModel : ViewModelBase
    {
        public DisplayString DisplayString { get; private set; }

        public ObservableCollection<int> Values { get; set; } = new ObservableCollection<int>();

        public String First { get; set; }
        public String Second { get; set; }
        public String Third { get; set; }
        public String Fourth { get; set; }
        public String Last { get; set; }


        public ItemsInARowViewModel()
        {
            DisplayString = new DisplayString();

            // The leading space is stored in the value itself: a resource text X becomes " X".
            First = " " + DisplayString.FirstCapsStartPlural;
            Second = " " + DisplayString.SecondCapsStartPlural;
            Third = " " + DisplayString.ThirdCapsStartPlural;
            Fourth = " " + DisplayString.FourthCapsStartPlural;
            Last = " " + DisplayString.LastCapsStartPlural;
        }
    }
}
