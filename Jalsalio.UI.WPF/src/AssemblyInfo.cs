using Jalsalio.UI.Utils;

namespace Jalsalio.UI.WPF
{
    public class AssemblyInfo : AssemblyInfoBase
    {
        #region Singleton
        private static AssemblyInfo _instance;
        public static AssemblyInfo Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AssemblyInfo();
                }
                return _instance;
            }
        }
        #endregion

#if DEBUG
        public override bool IsBuiltWithDebug
        {
            get
            {
                return true;
            }
        }
#else
        public override bool IsBuiltWithDebug
        {
            get
            {
                return false;
            }
        }

#endif
    }
}
