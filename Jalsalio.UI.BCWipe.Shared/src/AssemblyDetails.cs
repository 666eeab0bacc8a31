using Jalsalio.UI.Windows;

namespace Jalsalio.UI.BCWipe.Shared
{
    public class AssemblyDetails : AssemblyDetailsBase
    {
        private static AssemblyDetails _instance;
        public static new AssemblyDetails Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = new AssemblyDetails();
                }
                return _instance;
            }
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
