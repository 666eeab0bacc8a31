using Jalsalio.UI.UserControls.Windows;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.View {
    public abstract class BCWipe8Window : JalsalioUI8Window {
        #region Protected Constructors

        protected BCWipe8Window() {
        }

        #endregion Protected Constructors

        #region Properties

        /// <summary>
        /// Pack URIs into the Jalsalio.UI.BCWipe.Shared assembly. They resolve only while each image
        /// stays a resource at this path and the assembly keeps that name.
        /// </summary>
        public static class ImagePaths {
            #region Public Properties

            public static string BCWipeIcon =>
                "pack://application:,,,/Jalsalio.UI.BCWipe.Shared;component/BCWipe/View/Images/BCWipe.ico";

            public static string PrivacyGuardIcon =>
                "pack://application:,,,/Jalsalio.UI.BCWipe.Shared;component/PrivacyGuard/View/Images/PrivacyGuard.ico";

            public static string SsdIcon =>
                "pack://application:,,,/Jalsalio.UI.BCWipe.Shared;component/BCWipe/View/Images/Icons/Ssd.png";

            #endregion Public Properties
        }

        #endregion Properties
    }
}
