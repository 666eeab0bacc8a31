/*
 * Declares an empty Utils class that has only a parameterless constructor.
 */
using GalaSoft.MvvmLight.Views;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model
{
    public class Utils
    {
        public Utils()
        { }
    }
}
