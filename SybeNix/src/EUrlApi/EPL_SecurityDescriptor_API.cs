/*
 * Declares flag enums for access-control entry and list properties, plus LSA records used when
 * opening a policy and translating names to SIDs. Sequential layout keeps the LSA structs matching
 * native memory. The flag enums are bit sets that combine with OR. EAceType is not a flags enum:
 * it holds exactly one value.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

#pragma warning disable IDE1006 // Naming Styles

namespace EUrlApi
{
    namespace AccessControl
    {
        /// <summary>
        /// Single-bit values that combine with OR; the spelling NoPropogate stands as written.
        /// </summary>
        [Flags]
        public enum EAceFlags
        {
            None = 0,
            ContainerInherit = 1,
            ObjectInherit = 2,
            NoPropogate = 4,
            InheritOnly = 8,
            Inherited = 16,
            AuditSuccess = 32,
            AuditFailure = 64
        }

        /// <summary>
        /// Not a flags enum, so each entry holds exactly one of these values.
        /// </summary>
        public enum EAceType
        {
            AccessAllowed = 0,
            AccessDenied = 1,
            ObjectAccessAllowed = 2,
            ObjectAccessDenied = 3,
            Audit = 4,
            Alarm = 5,
            ObjectAudit = 6,
            ObjectAlarm = 7
        }

        [Flags]
        public enum EAclFlags
        {
            None = 0,
            Protected = 1,
            MustInherit = 2,
            Inherited = 4
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct EPL_LSA_OBJECT_ATTRIBUTES
        {
            /// <summary>
            /// Set to this struct's marshaled size; the remaining fields are normally left zero
            /// when opening an LSA policy.
            /// </summary>
            public UInt32 Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public UInt32 Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct EPL_LSA_TRANSLATED_SID2
        {
            public EPL_SID_NAME_USE Use;
            /// <summary>
            /// Points into memory owned by the returned native buffer, so copy the SID before that
            /// buffer is freed.
            /// </summary>
            public IntPtr Sid;
            /// <summary>
            /// Indexes the referenced-domain list returned with the translation; it is negative
            /// when no domain applies.
            /// </summary>
            public Int32 DomainIndex;
            public UInt32 EFlags;
        }
    }
}

#pragma warning restore IDE1006 // Naming Styles
