using Quadato.IdentityClient.Core.Common;
using Quadato.IdentityClient.Core.Plugin.Const;
using Quadato.IdentityClient.Core.Plugin;
using Quadato.IdentityClient.Core.PluginUI;

namespace Quadato.IdentityClient.Common
{
    public class EplAuthOptions
    {
        public ApplicationMode Mode { get; set; }

        public string Command { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string CachePath { get; set; } = string.Empty;

        public string LocalesDirPath { get; set; } = string.Empty;

        //true = remember last window size and placement (on App exit the window size and placement are saved and loaded on App start)
        public bool PersistUserPreferences { get; set; } = true;

        //sessions cookies are remembered and are persisted to disk as needed
        public bool PersistSessionCookies { get; set; } = true;

        // the path of current QUADATO desktop as subprocess Chrome QUADATO for the Identity Client 
        public string BrowserSubprocessPath { get; set; } = string.Empty;

        // SubprocessExitIfParentProcessClosed = true indicates that the subprocess must be exited if the parent process is closed. 
        // SubprocessExitIfParentProcessClosed = false indicates that the subprocess will not be exited if the parent process is closed.
        public bool SubprocessExitIfParentProcessClosed { get; set; } = true;

        public string LogFile { get; set; } = string.Empty;

        public bool LegacyJavascriptBindingEnabled { get; set; }

        public bool WcfEnabled { get; set; }
    }
}
