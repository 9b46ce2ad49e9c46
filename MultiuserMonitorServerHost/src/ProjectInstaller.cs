/*
 * Sets up installation, which the installer tools find through the RunInstaller attribute. It
 * registers one automatically started service that runs as the local system account. It also makes
 * sure the event log source that the service writes to exists in the Application log.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;

namespace MultiuserMonitorServerHost
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller servicePrococessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();

            servicePrococessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            // Configuration of service installaton
            servicePrococessInstaller.Account = ServiceAccount.LocalSystem;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.ServiceName = "EplanMultiuserMonitor";
            serviceInstaller.Description = "EPLAN Multiuser Monitor Service";
            Installers.Add(servicePrococessInstaller);
            Installers.Add(serviceInstaller);

            //Creating the custom event source for our own logging
            var sSource = "EplanMultiuserMonitor";
            // CreateEventSource throws if the source is already registered, so this check lets a
            // reinstall pass; because it runs in the constructor, it runs whenever the installer
            // is built.
            if (!EventLog.SourceExists(sSource))
                EventLog.CreateEventSource(sSource, "Application");
        }
    }

}
