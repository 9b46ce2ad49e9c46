/*
 * Declares the enums and structs passed to the HTTP Server API configuration calls for URL
 * reservations. A key struct carries the URL prefix, and a param struct carries the security
 * descriptor as an SDDL string. The set struct joins the two for adding an entry. The query struct
 * walks existing entries by index. Because the enums are numbered implicitly, their member order
 * is part of the native contract.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;
using EUrlApi.AccessControl;

namespace EUrlApi
{
    /// <summary>
    /// Members after the first take 1, 2, 3 and 4 in order, so reordering or inserting changes the
    /// IDs sent to native code.
    /// </summary>
    enum EPL_HTTP_SERVICE_CONFIG_ID
    {
        HttpServiceConfigIpListenList = 0,
        HttpServiceConfigSslCertInfo,
        HttpServiceConfigUrlAclInfo,
        HttpServiceConfigTimeout,
        HttpServiceConfigMax
    }

    public enum HttpUrls
    {
        All,
        Quadato
    }

    enum EPL_HTTP_SERVICE_CONFIG_QUERY_TYPE
    {
        HttpServiceConfigQueryExact = 0,
        HttpServiceConfigQueryNext,
        HttpServiceConfigQueryMax
    };

    struct EPL_HTTP_API_VERSION
    {
        public ushort HttpApiMajorVersion;
        public ushort HttpApiMinorVersion;
    }

    // <summary>
    //  Made to use with http to set SDDL and other parameters.
    // </summary>
    struct EPL_HTTP_SERVICE_CONFIG_URLACL_KEY
    {
        /// <summary>
        /// Marshaled as a pointer to a UTF-16 string holding the URL prefix.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pUrlPrefix;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    struct EPL_HTTP_SERVICE_CONFIG_URLACL_PARAM
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pStringSecurityDescriptor;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    struct EPL_HTTP_SERVICE_CONFIG_URLACL_SET
    {
        /// <summary>
        /// The key must come before the param, because sequential layout fixes that order natively.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public EPL_HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
        [MarshalAs(UnmanagedType.Struct)]
        public EPL_HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct EPL_HTTP_SERVICE_CONFIG_URLACL_QUERY
    {
        public EPL_HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
        [MarshalAs(UnmanagedType.Struct)]
        public EPL_HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
        /// <summary>
        /// Used with QueryNext: start at 0 and add one per call until no entry is returned.
        /// </summary>
        public uint dwToken;
    };
}
