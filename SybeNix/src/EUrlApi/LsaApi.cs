/*
 * Looks up an account name's SID through the local security authority (LsaOpenPolicy,
 * LsaLookupNames2), with the records declared in EPL_SecurityDescriptor_API.cs.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

#pragma warning disable IDE1006 // Naming Styles

namespace EUrlApi
{
    namespace AccessControl
    {
        /// <summary>
        /// Values count up from 1 in declaration order, so SidTypeGroup is 2, SidTypeComputer is 9
        /// and SidTypeLabel is 10.
        /// </summary>
        internal enum EPL_SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer,
            SidTypeLabel
        }

        /// <summary>
        /// CharSet.Unicode together with LPWStr hands Buffer to the native side as a UTF-16
        /// pointer, so the byte lengths below count two bytes per character.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct EPL_LSA_UNICODE_STRING
        {
            /// <summary>
            /// Byte lengths of the text without and with its terminating zero.
            /// </summary>
            public ushort Length;
            public ushort MaximumLength;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Buffer;
        }

        internal static class LsaApi
        {
            /// <summary>
            /// The only right requested on the policy handle, and it is enough for the name lookup.
            /// </summary>
            private const uint POLICY_LOOKUP_NAMES = 0x800;

            [DllImport("advapi32.dll")]
            private static extern uint LsaOpenPolicy(IntPtr systemName, ref EPL_LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

            [DllImport("advapi32.dll")]
            private static extern uint LsaLookupNames2(IntPtr policyHandle, uint flags, uint count, EPL_LSA_UNICODE_STRING[] names, out IntPtr referencedDomains, out IntPtr sids);

            /// <summary>
            /// Turns an NTSTATUS into a Win32 error code that Win32Exception can describe.
            /// </summary>
            [DllImport("advapi32.dll")]
            private static extern int LsaNtStatusToWinError(uint status);

            [DllImport("advapi32.dll")]
            private static extern uint LsaClose(IntPtr policyHandle);

            [DllImport("advapi32.dll")]
            private static extern uint LsaFreeMemory(IntPtr buffer);

            /// <summary>
            /// Opens the local policy (a zero system name), looks up a single name and copies the
            /// resulting SID into managed memory before the LSA buffers are freed; any non-zero
            /// status throws Win32Exception.
            /// </summary>
            public static SecurityIdentifier LookupName(string name)
            {
                // Only Length is set, and every other attribute stays zero.
                var attributes = new EPL_LSA_OBJECT_ATTRIBUTES { Length = (uint)Marshal.SizeOf(typeof(EPL_LSA_OBJECT_ATTRIBUTES)) };
                Check(LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_LOOKUP_NAMES, out IntPtr policy));
                try
                {
                    // For "admin" (5 characters), Length is 10 and MaximumLength is 12, leaving
                    // room for the terminating zero.
                    var names = new[] { new EPL_LSA_UNICODE_STRING { Buffer = name, Length = (ushort)(name.Length * 2), MaximumLength = (ushort)(name.Length * 2 + 2) } };
                    // The status is checked inside the try, so both returned buffers are freed
                    // even when the lookup fails.
                    uint status = LsaLookupNames2(policy, 0, 1, names, out IntPtr domains, out IntPtr sids);
                    try
                    {
                        Check(status);
                        // With a count of 1, sids holds one translated entry, and its Sid points
                        // into LSA-owned memory.
                        var translated = (EPL_LSA_TRANSLATED_SID2)Marshal.PtrToStructure(sids, typeof(EPL_LSA_TRANSLATED_SID2));
                        // SecurityIdentifier copies the binary SID here, so the result stays valid
                        // after the buffers are freed in the finally block.
                        return new SecurityIdentifier(translated.Sid);
                    }
                    finally
                    {
                        LsaFreeMemory(domains);
                        LsaFreeMemory(sids);
                    }
                }
                finally
                {
                    // Runs after the inner finally, so the buffers are released before the policy
                    // handle closes.
                    LsaClose(policy);
                }
            }

            private static void Check(uint status)
            {
                if (status != 0)
                {
                    throw new Win32Exception(LsaNtStatusToWinError(status));
                }
            }
        }
    }
}

#pragma warning restore IDE1006 // Naming Styles
