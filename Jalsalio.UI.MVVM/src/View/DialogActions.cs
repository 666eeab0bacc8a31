/*
 * Describes which buttons a dialog offers and their captions, for IMainView's ShowSimpleMessage,
 * ShowSimpleQuestion and ShowSimpleInput.
 */
using Newtonsoft.Json;

namespace Jalsalio.UI.MVVM.View
{
    public class DialogActions
    {
        /// <summary>
        /// The constructor defaults match the property initializers, so new DialogActions() allows
        /// confirm, reject and close and sets no default.
        /// </summary>
        public DialogActions(
                            bool canConfirm = true,
                            bool canReject = true,
                            bool canClose = true,
                            bool? defaultAction = null)
        {
            CanConfirm = canConfirm;
            CanReject = canReject;
            CanClose = canClose;
            Default = defaultAction;
        }

        public string TextConfirm { get; set; }

        public string TextReject { get; set; }

        public string TextClose { get; set; }

        public bool CanConfirm { get; set; } = true;

        public bool CanReject { get; set; } = true;

        public bool CanClose { get; set; } = true;

        /// <summary>
        /// Null leaves no default action chosen.
        /// </summary>
        public bool? Default { get; set; } = null;
    }
}
