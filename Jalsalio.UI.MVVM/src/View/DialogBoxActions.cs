/*
 * Holds the captions and enabled flags for a dialog's confirm, reject and close actions, plus an
 * optional default action.
 */
namespace Jalsalio.UI.MVVM.View
{
    public class DialogBoxActions
    {
        public string TextConfirm { get; set; }
        public string TextReject { get; set; }
        public string TextClose { get; set; }
        /// <summary>
        /// These true initializers are always overwritten by the constructor, whose own defaults
        /// are also true.
        /// </summary>
        public bool CanConfirm { get; set; } = true;
        public bool CanReject { get; set; } = true;
        public bool CanClose { get; set; } = true;
        public bool? Default { get; set; }

        /// <summary>
        /// The three captions are not set here and stay null.
        /// </summary>
        public DialogBoxActions(bool canConfirm = true, bool canReject = true, bool canClose = true, bool? defaultAction = null)
        {
            this.CanConfirm = canConfirm;
            this.CanReject = canReject;
            this.CanClose = canClose;
            this.Default = defaultAction;
        }
    }
}
