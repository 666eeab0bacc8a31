using Jalsalio.UI.Resources.Localization;

namespace Jalsalio.UI.PrivacyGuard.ViewModel
{
    /// <summary>
    /// The setters are protected, so only this class or subclasses can replace these default texts.
    /// </summary>
    public class DisplayString : Jalsalio.UI.BCWipe.Shared.DisplayString
    {
        [NonSerializableAtrribute]
        public string Copyright { get; protected set; } = "© 2021-2022 Jalsalio Inc. Oy";

        public string ErrorRetrievingState { get; protected set; } = "Error retrieving state";

        public string ErrorStartingBCWipeGui { get; protected set; } = "Error starting BCWipe application interface.";
    }
}
