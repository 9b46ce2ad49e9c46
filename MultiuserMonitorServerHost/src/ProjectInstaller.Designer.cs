/*
 * Designer half of the installer class: creates an empty component container and disposes it with
 * the installer, but only on explicit disposal.
 */
namespace MultiuserMonitorServerHost
{
    partial class ProjectInstaller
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
        }
    }
}
