using Quadato.DorvaLix.ApplicationFramework;
using Quadato.ObsaDex.WPF;
using Quadato.ObsaDex.WPF.Interfaces;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
    class ECloudSolutionsViewAddIn : IQuariLio
    {
        /// Is called before the initialization. Here you can do settings which
        /// influence the initialization itself 
        public virtual bool OnRegister(ref bool loadOnStart)
        {
            loadOnStart = false;
            return true;
        }

        /// Is call when AddIn was unloaded.
        public bool OnUnregister()
        {
            return true;
        }

        /// Is called after the initialization.
        public bool OnInit()
        {
            return true;
        }

        /// Is called when the user interface is initialized.
        public bool OnInitGui()
        {
            for (long i = 0; i < 10; i++)
            {
                var name = "ECloudSolutionsViewBar" + i;
                var dialogBarFactory = 
                    new DialogBarFactory(name, 
                                         typeof(ECloudSolutionsViewBar), 
                                         DialogDockingOptions.ALLOWED_LEFT | DialogDockingOptions.ALLOWED_TOP | DialogDockingOptions.ALLOWED_RIGHT | DialogDockingOptions.ALLOWED_BOTTOM, 
                                         0);
            }

            return true;
        }

        /// Is called when the program is terminated
        public bool OnExit()
        {
            return true;
        }
    }
}
