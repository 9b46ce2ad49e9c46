/*
 * Hooks the eManage module into the host's add-in lifecycle. Registration asks for loading at
 * start. Initialization stores the current thread's dispatcher in the shared web-view manager. GUI
 * initialization registers a bar hosting the eManage web view that can dock on any of the four
 * sides. Unregister and exit only report success.
 */
using Quadato.DorvaLix.ApplicationFramework;
using System.Windows.Threading;

namespace Quadato.IxmeZo.EManage
{
    public class AddInModule : IQuariLio
    {
        public bool OnRegister(ref bool bLoadOnStart)
        {
            bLoadOnStart = true;
            return true;
        }

        public bool OnUnregister()
        {
            return true;
        }

        public bool OnInit()
        {
            EManageWebViewManager.Instance.SetCurrentDispatcher(Dispatcher.CurrentDispatcher);
            return true;
        }

        public bool OnInitGui()
        {
            new Quadato.ObsaDex.WPF.DialogBarFactory("EManageWebViewBar", typeof(EManageWebViewBar), Quadato.ObsaDex.WPF.DialogDockingOptions.Dockable_Right | Quadato.ObsaDex.WPF.DialogDockingOptions.Dockable_Left | Quadato.ObsaDex.WPF.DialogDockingOptions.Dockable_Bottom | Quadato.ObsaDex.WPF.DialogDockingOptions.Dockable_Top);
            return true;
        }

        public bool OnExit()
        {
            return true;
        }
    }
}
