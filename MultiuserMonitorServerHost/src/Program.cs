/*
 * Process entry point: hands one service object to ServiceBase.Run, which blocks until the service
 * stops.
 */
using System.ServiceProcess;

namespace MultiuserMonitorServerHost
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new EplanMultiuserMonitorWindowsService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
