// Host stand-in: the host's system services (part 003; not the real platform).
using System.Reflection;

namespace Quadato.DorvaLix.ApplicationFramework.Internal
{
    public partial class SystemServices
    {
        /// <summary>Loads an assembly from its file; null when it can't be loaded.</summary>
        public static Assembly LoadAssembly(string strPath)
        {
            try { return Assembly.LoadFrom(strPath); }
            catch (global::System.Exception) { return null; }
        }
    }
}
