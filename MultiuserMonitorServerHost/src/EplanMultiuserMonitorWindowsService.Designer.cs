/*
 * Designer half of the service class: sets the service name, the same text the installer
 * registers, and releases its component container on explicit disposal.
 */
namespace MultiuserMonitorServerHost
{
    partial class EplanMultiuserMonitorWindowsService
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "EplanMultiuserMonitor";
        }
    }
}
