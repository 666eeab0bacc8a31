/*
 * On/off state plus a separately settable original value.
 */
namespace Jalsalio.UI.MVVM.ViewModel
{
    public interface ITurnableOn
    {
        #region Public Properties

        bool IsTurnedOn { get; set; }

        bool IsTurnedOnOriginal { get; set; }

        #endregion Public Properties
    }
}
