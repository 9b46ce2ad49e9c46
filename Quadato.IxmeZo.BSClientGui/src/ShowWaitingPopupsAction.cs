/*
 * Starts the batch client receiver, and with it the job popups, only when the batch server license
 * option is present and the application runs outside any quiet mode. It returns true in every
 * case, and later runs add nothing because Init acts only once.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.ApplicationFramework.Internal;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.IxmeZo.BSClientGui
{
    public class ShowWaitingPopupsAction : IEplAction, IEplLicense
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            License license = new License();
            if (license.HasOption((LicenseOptions)(int)QuadatoLicenseOptions.BatchServer) &&
                 new Quadato.DorvaLix.System.EplApplication().QuietMode == Quadato.DorvaLix.System.EplApplication.QuietModes.None)
            {
                ClientReceiver.Instance.Init();
            }
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
            // just here to satisfy the interface contract
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "ShowWaitingPopupsAction";
            Ordinal = 20;
            return true;
        }

        /// <summary>
        /// Reports the same license option that Execute checks before starting the receiver.
        /// </summary>
        public int LicenseOption { get { return (int)QuadatoLicenseOptions.BatchServer; } }
    }
}
