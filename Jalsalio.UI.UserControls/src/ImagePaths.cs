namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// It is a static class to hold some image paths.
    /// </summary>
    public static class ImagePaths
    {
        /// <summary>
        ///  Return Question icon
        /// </summary>
        public static string Question
        {
            get
            {
                // Pack URI into another assembly's resources; it resolves only when that assembly
                // is loaded by the application.
                return @"pack://application:,,,/BCWipeGUI;component/View/Images/Question.png";
            }
        }
    }
}
