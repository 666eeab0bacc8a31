namespace Jalsalio.UI.BCWipe.Shared
{
    public class AssemblyInfo : Jalsalio.UI.Utils.AssemblyInfoBase
    {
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

        public AssemblyInfo()
        {
            
        }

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
