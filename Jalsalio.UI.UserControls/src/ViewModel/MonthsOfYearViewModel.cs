/*
 * Creates a DisplayString for views and exposes Values, a collection of DateTimeUtils.MonthOfYear
 * that stays null until a caller assigns it.
 */
using System.Collections.ObjectModel;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.Utils;
namespace Jalsalio.UI.UserControls.ViewModel
{
    public class MonthsOfYearViewModel : ViewModelBase
    {
        public DisplayString DisplayString { get; private set; }

        public ObservableCollection<DateTimeUtils.MonthOfYear> Values { get; set; }

        public MonthsOfYearViewModel()
        {
            DisplayString = new DisplayString();
        }

    }
}
