namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Contains common methods used by this application
    /// </summary>
    public class CommonUtils
    {
        /// <summary>
        /// Sets CultureInfo for the current thread
        /// </summary>
        /// <param name="cultureInfo">CultureInfo object, if null then invariant</param>
        public static void SetCurrentThreadUICulture(System.Globalization.CultureInfo cultureInfo = null)
        {
            // A null argument, including the default, falls back to the invariant culture rather
            // than leaving the current UI culture unchanged.
            if (cultureInfo == null)
            {
                cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
            }

            // Only the UI culture changes; number and date formatting on this thread keep using
            // CurrentCulture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
