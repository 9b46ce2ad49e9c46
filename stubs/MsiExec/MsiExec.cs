/*
 * Stand-in for Windows Installer's msiexec, which does not exist here: it installs nothing, it
 * records the arguments of each call as one line in the file named by MSIEXEC_LOG (else
 * MsiExec.log beside it) and ends with success (0).
 */
using System;
using System.IO;

namespace MsiExec
{
    static class Program
    {
        static int Main(string[] args)
        {
            string sLog = Environment.GetEnvironmentVariable("MSIEXEC_LOG");
            if (string.IsNullOrEmpty(sLog))
                sLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MsiExec.log");
            File.AppendAllText(sLog, string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
