using Jalsalio.UI.Windows.Diagnostics;
using System.Reflection;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Provides access to assemby details
    /// </summary>
    public class AssemblyDetails : AssemblyDetailsBase
    {
       /// <summary>
       /// Assembly details singleton instance
       /// </summary>
        private static AssemblyDetails _instance = null;

        /// <summary>
        /// Gets the <see cref="AssemblyDetails"/> singleton instance
        /// </summary>
        public static AssemblyDetails Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AssemblyDetails();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current executing assembly is built as debug or not
        /// </summary>
        public override bool IsBuiltWithDebug
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }
    }
}
