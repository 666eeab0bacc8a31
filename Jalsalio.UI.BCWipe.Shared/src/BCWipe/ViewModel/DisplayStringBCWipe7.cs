using Jalsalio.UI.Resources.Strings.Localization;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary>
    /// Represents string rescources display service.
    /// </summary>
    public class DisplayStringBCWipe7 : DisplayString
    {
        #region Provided functionality

        /// <summary>
        /// Localizable application copyright information.
        /// </summary>
        [NonSerializableAtrribute]
        public string Copyright { get; protected set; } = "© 1997-2022 Jalsalio Inc. Oy";
        #endregion
    }
}
