/*
 * Adds the privacy guard's display texts to DisplayStringBCWipe8, each as a property with a
 * default English value and a protected setter, so this class or a derived one can replace the
 * values.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.Resources.Strings.Localization;


namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    public class DisplayStringPrivacyGuard2 : DisplayStringBCWipe8
    {
        /// <summary>
        /// The attributes describe these three as the start, middle and end of one sentence, with a
        /// sign placed between the first two parts; the middle part ends with a space so the end
        /// part can follow it directly.
        /// </summary>
        [StringLocalization("Start of 'Personalized privacy settings changed by a third-party app or the system. Follow the sign * to check changed settings. Closing the Privacy Guard will apply the new settings.' string")]
        public string SettingsWereChangedFollowSign { get; protected set; } = "Personalized privacy settings changed by a third-party app or the system. Follow the sign";

        [StringLocalization("Middle of 'Personalized privacy settings changed by a third-party app or the system. Follow the sign * to check changed settings. Closing the Privacy Guard will apply the new settings.' string")]
        public string ToCheckChanged { get; protected set; } = "to check changed settings. ";

        [StringLocalization("End of 'Personalized privacy settings changed by a third-party app or the system. Follow the sign * to check changed settings. Closing the Privacy Guard will apply the new settings.' string")]
        public string ClosingWillApply { get; protected set; } = "Closing the Privacy Guard will apply the new settings.";

        public string RecentlyChanged { get; protected set; } = "Recently changed";
        public string RevertTheChanges { get; protected set; } = "Revert the changes";
        public string TooltipRevertTheChanges { get; protected set; } = "Restore saved privacy state";


        /// <summary>
        /// Marked with NonSerializableAtrribute, unlike the other strings here.
        /// </summary>
        [NonSerializableAtrribute]
        public string Copyright { get; protected set; } = "© 2021-2024 Jalsalio Inc. Oy";

        public string CollectingInfo { get; protected set; } = "Collecting info...";

        /// <summary>
        /// Status and error texts shown while the privacy state is collected, read or saved.
        /// </summary>
        public string ErrorRetrievingState { get; protected set; } = "Error retrieving state";

        public string ErrorStartingBCWipeGui { get; protected set; } = "Error starting BCWipe application interface.";

        public string ErrorFailedSavingRecentPrivacyState { get; protected set; } = "Failed saving recent privacy state.";
    }
}
