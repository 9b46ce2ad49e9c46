using System.Linq;
using System.Text.RegularExpressions;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Runs a host action given as a command line "ActionName /Param:value ..." on the main thread.
    /// </summary>
    public partial class ActionExecutor
    {
        /// <returns>The calling context when the action succeeded, null otherwise.</returns>
        private object callActionInMainThreadSync(object oCommandLine)
        {
            var tokens = Regex.Matches(oCommandLine as string ?? "", "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToList();
            var oCtx = new ActionCallingContext();
            foreach (var token in tokens.Skip(1))
            {
                var parts = token.TrimStart('/').Split(new[] { ':' }, 2);
                oCtx.AddParameter(parts[0], parts.Length > 1 ? parts[1] : "");
            }
            return new CommandLineInterpreter().Execute(tokens.FirstOrDefault() ?? "", oCtx) ? oCtx : null;
        }

        private object callActionInMainThreadAsync(object oCommandLine)
        {
            return callActionInMainThreadSync(oCommandLine);
        }
    }
}
