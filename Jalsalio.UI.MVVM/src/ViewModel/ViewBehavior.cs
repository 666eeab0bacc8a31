using Newtonsoft.Json;

namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// The numbers are fixed so stored or transferred values keep their meaning; do not renumber.
    /// </summary>
    public enum ViewBehavior
    {
        /// <summary>
        /// Inject the message string directly into the execution environment (JS, VB Function Invoke...), with execution directly by connector.
        /// This is intended to be executed at the view's side.
        /// </summary>
        Invoke = 0,

        /// <summary>
        /// Process the message according to its Visuals structure, as a message to be shown at the view's side.
        /// </summary>
        ShowMessage = 1,

        /// <summary>
        /// Process the message according to its Visuals structure, as a non-modal message to be shown at the view's side.
        /// </summary>
        ShowNotification = 2,

        /// <summary>
        /// Process the dire warning according to its Visuals structure, as a non-modal message to be shown at the view's side.
        /// </summary>
        ShowEssentialWarning = 3
    }
}
