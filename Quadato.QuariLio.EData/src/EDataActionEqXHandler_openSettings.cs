/*
 * Opens the settings dialog on its data portal page when the portal asks for it. Execute only
 * queues the work on a thread-pool thread and returns. That thread then marshals onto the
 * application's main thread and runs the settings action with a SelectDialog parameter.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Devices;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.MasterData;
using Quadato.DorvaLix.ProjectData.Hardware;
using Quadato.SOA.Utils;

using System.Threading.Tasks;

namespace Quadato.QuariLio.EData
{
    // opens the data portal settings dialog
    class EDataActionEqXHandler_openSettings : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool result = true; // assume success
            // Result is always "1" because the dialog opens later; whether it succeeds is never
            // reported back.
            oActionCallingContext.AddParameter("Result", result ? "1" : "0");
                        
            // dispatch from a thread pool thread onto the main thread.
            Task task = Task.Run(() => OpenDataPortalSettings());

            // Returns before the dialog is shown, because the task is not awaited.
            return true;
        }

        private void OpenDataPortalSettings()
        {
            var dispatcher = Quadato.DorvaLix.Base.Internal.EplanMainThreadDispatcher.GetMainThreadDispatcher();
            // If no main-thread dispatcher is available, the null-conditional call skips it and no
            // dialog opens.
            dispatcher?.Invoke(() => {

                ActionCallingContext ctx = new ActionCallingContext();
                // SelectDialog chooses the page that XEsSettingsMasterDlgAction opens.
                ctx.AddParameter("SelectDialog", "DataPortalSettings");

                CommandLineInterpreter commandLocal = new CommandLineInterpreter();
                commandLocal.Execute("XEsSettingsMasterDlgAction", ctx);

                return;
            });
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataActionEqXHandler_api-openSettings";
            Ordinal = 20;

            return true;
        }
    }
}
