/*
 * Watches the application's idle event and redraws the browser views when the macro project has
 * changed since the last idle check. While the project state is dirty, every second idle call asks
 * the project manager to check the current project.
 */
using System;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.IxmeZo.EC.UI;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.EC
{
    public sealed class ProjectChangeEventHandler : IDisposable
    {
        private EventHandler _eventHandlerIdle;
        private int _nIdleDirtyCount;
        private bool _bEnabled = true;

        public ProjectChangeEventHandler()
        {
            _eventHandlerIdle = new EventHandler();
            _eventHandlerIdle.SetEvent("onIdle.Bool.App");
            _eventHandlerIdle.QuadatoNameEvent += new EventHandlerNameFunction(OnIdle);
        }

        public void Shutdown()
        {
            // After this call, idle events no longer trigger checks or redraws.
            _bEnabled = false;
            _eventHandlerIdle?.Dispose();
            _eventHandlerIdle = null;
        }

        public void Dispose()
        {
            _eventHandlerIdle?.Dispose();
            _eventHandlerIdle = null;
        }

        private bool WasProjectChanged()
        {
            if (XEcProjectManager.Instance.ProjectStateDirty)
            {
                _nIdleDirtyCount++;
                // The counter isn't reset on clean idles. Dirty idle calls raise it to 1 and then
                // 2, and the second call triggers CheckCurrentProject and restarts the count at 0.
                if (_nIdleDirtyCount > 1)
                {
                    _nIdleDirtyCount = 0;
                    XEcProjectManager.Instance.CheckCurrentProject();
                }
            }

            // Reading the flag clears it, so one change leads to a single redraw.
            bool projectChangedChanged = XEcProjectManager.Instance.MacroProjectChanged;
            XEcProjectManager.Instance.MacroProjectChanged = false;

            return projectChangedChanged;
        }

        private void OnIdle(IEventParameter iEventParameter, string strNameOfEvent)
        {
            if (_bEnabled == true && WasProjectChanged() == true)
            {
                BrowserUtility.RedrawViews();
            }
        }
    }
}
