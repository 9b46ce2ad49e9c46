/*
 * Reports processor architecture, processor count, OS version and loaded assemblies for
 * diagnostics. Architecture and processor count come from a SYSTEM_INFO struct that a kernel32
 * call fills on every read of SystemInfo. Version data comes from Environment.OSVersion. toString
 * gathers all of these into one text block with CRLF line breaks.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace eDownloadManager
{
    public static class OS
    {
        public enum Platform
        {
            X86,
            X64,
            IA64,
            Unknown
        }

        /// <summary>
        /// Sequential layout keeps the field order equal to the native structure the kernel32 calls
        /// fill in, so field order and types must not change. The IntPtr and UIntPtr fields take
        /// the pointer size of the running process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SYSTEM_INFO
        {
            #region Public fields
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
            #endregion
        }

        #region Private constants
        /// <summary>
        /// Values compared against wProcessorArchitecture; any other value maps to Unknown.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;
        #endregion Private constants

        #region Private fields
        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll")]
        internal static extern void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        /// <summary>
        /// Builds a fresh struct on every read, so each property access repeats the native call.
        /// Versions 5.1 and above use GetNativeSystemInfo: 6.1 passes through Major &gt; 5, 5.1
        /// through the Minor test, and 5.0 does not. GetNativeSystemInfo reports the machine's
        /// architecture even for a 32-bit process on a 64-bit system. Older versions fall back to
        /// GetSystemInfo.
        /// </summary>
        internal static SYSTEM_INFO SystemInfo
        {
            get
            {
                SYSTEM_INFO systemInfo = new SYSTEM_INFO();
                if (System.Environment.OSVersion.Version.Major > 5 || (System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor >= 1))
                {  // Windows XP or newer
                    GetNativeSystemInfo(ref systemInfo);
                }
                else
                {
                    GetSystemInfo(ref systemInfo);
                }

                return systemInfo;
            }
        }
        #endregion Private fields

        public static string ProcessorArchitecture
        {
            get
            {
                // Returns the enum name as text, so a value of 9 gives "X64".
                switch (SystemInfo.wProcessorArchitecture)
                {
                    case PROCESSOR_ARCHITECTURE_IA64:
                        return Platform.IA64.ToString();
                    case PROCESSOR_ARCHITECTURE_AMD64:
                        return Platform.X64.ToString();
                    case PROCESSOR_ARCHITECTURE_INTEL:
                        return Platform.X86.ToString();
                    default:
                        return Platform.Unknown.ToString();
                }
            }
        }

        public static int NumberOfProcessors
        {
            get { return (int)SystemInfo.dwNumberOfProcessors; }
        }

        public static string CurrentlyUsedAssemblies
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Lists every assembly loaded in the current AppDomain at the moment of the call,
                // one "- FullName" line each.
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    sb.AppendFormat("- {0}\r\n", assembly.FullName);
                }

                return sb.ToString();
            }
        }

        public static string Version
        {
            get { return System.Environment.OSVersion.VersionString; }
        }
        /// <summary>
        /// Each call runs the native system-info query twice, once for the architecture and once
        /// for the processor count.
        /// </summary>
        public static string toString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Version String: {0}\r\n", Version);
            sb.AppendFormat("Service Pack: {0}\r\n", string.IsNullOrEmpty(System.Environment.OSVersion.ServicePack) ? "none" : System.Environment.OSVersion.ServicePack);
            // Parts are printed as Major, MajorRevision, Minor, MinorRevision, Build, Revision.
            // Version 6.1.7601 with Revision 65536 prints as 6.1.1.0.7601.65536, because
            // MajorRevision is the high 16 bits of Revision and MinorRevision the low 16 bits.
            sb.AppendFormat("Version: {0}.{1}.{2}.{3}.{4}.{5}\r\n",
                System.Environment.OSVersion.Version.Major,
                System.Environment.OSVersion.Version.MajorRevision,
                System.Environment.OSVersion.Version.Minor,
                System.Environment.OSVersion.Version.MinorRevision,
                System.Environment.OSVersion.Version.Build,
                System.Environment.OSVersion.Version.Revision
                );
            sb.AppendFormat("ProcessorArchitecture: {0}\r\n", ProcessorArchitecture);
            sb.AppendFormat("NumberOfProcessors: {0}\r\n", NumberOfProcessors);
            sb.AppendFormat("CurrentlyUsedAssemblies:\r\n{0}", CurrentlyUsedAssemblies);

            return sb.ToString();
        }
    }
}
