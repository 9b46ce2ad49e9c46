/*
 * Lets the RPC side run a host command line and get "True" or "False" back as a string.
 */
using System;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.EC
{
    public partial class RpcProvider
    {
        /// <summary>
        /// Runs a host command line ("ActionName /name:value ...").
        /// </summary>
        private static string ExecuteCommandLine(string commandLine)
        {
            bool succeeded;
            try
            {
                succeeded = new CommandLineInterpreter().Execute(commandLine);
            }
            catch (Exception)
            {
                // An exception from the interpreter is reported as "False" instead of reaching the
                // caller.
                succeeded = false;
            }
            return succeeded.ToString();
        }
    }
}
