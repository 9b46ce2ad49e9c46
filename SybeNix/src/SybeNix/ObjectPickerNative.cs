/*
 * Declares interop flags and structs that mirror the Windows object picker and OLE data-transfer
 * layouts. Sequential layout keeps field order as native code reads it. LPWStr marshaling passes
 * each string as a pointer to UTF-16 text. The provider flags combine bitwise, so a caller can
 * request several path kinds at once.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable IDE1006 // Naming Styles

namespace SybeNix
{
    /// <summary>
    /// Values are single bits, so they combine with OR. Default adds no bit. The obsolete name
    /// shares 32 with DownlevelBuiltinPath, so the two compare equal.
    /// </summary>
    [Flags]
    public enum ADsPathsProviders
    {
        Default = 0,
        WinNT = 2,
        LDAP = 4,
        GC = 8,
        SIDPath = 16,
        DownlevelBuiltinPath = 32,
        [Obsolete("Use DownlevelBuiltinPath instead.")]
        DownlevelBuildinPath = 32
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_SCOPE_INIT_INFO
    {
        /// <summary>
        /// As with Windows cbSize fields, set this to the struct's marshaled byte size before
        /// passing it.
        /// </summary>
        public uint cbSize;
        public uint flType;
        public uint flScope;
        public DSOP_FILTER_FLAGS FilterFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzDcName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;
        public uint hr;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzClass;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzUPN;
        /// <summary>
        /// Left as a raw pointer, so the fetched attributes must be read with Marshal calls.
        /// </summary>
        public IntPtr pvarFetchedAttributes;
        public uint flScopeType;
    }

    internal enum DVASPECT
    {
        DVASPECT_CONTENT = 1,
        DVASPECT_THUMBNAIL = 2,
        DVASPECT_ICON = 4,
        DVASPECT_DOCPRINT = 8
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FORMATETC
    {
        public int cfFormat;
        public IntPtr ptd;
        /// <summary>
        /// Takes a DVASPECT value cast to uint, for example 1 for content.
        /// </summary>
        public uint dwAspect;
        public int lindex;
        public uint tymed;
    }
}

#pragma warning restore IDE1006 // Naming Styles
