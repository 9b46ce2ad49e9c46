/*
 * Calls of the HTTP Server API on URL reservations (http.sys, like netsh http show/add/delete
 * urlacl) and the SDDL access strings they carry. Each call initializes the API for configuration
 * and terminates it again; a failed call throws Win32Exception with its error (183: already there).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace EUrlApi
{
    /// <summary>
    /// Every public call that touches the store brackets its work in one Initialize/Terminate pair,
    /// and Terminate runs in a finally block, including on an early return.
    /// </summary>
    public static class UrlAclApi
    {
        /// <summary>
        /// The same flag is passed to HttpInitialize and to HttpTerminate, so the terminate call
        /// undoes exactly this initialization.
        /// </summary>
        private const uint HTTP_INITIALIZE_CONFIG = 2;
        private const uint NO_ERROR = 0;
        /// <summary>
        /// A query with no buffer returns this code and reports the byte size it needs.
        /// </summary>
        private const uint ERROR_INSUFFICIENT_BUFFER = 122;
        /// <summary>
        /// Returned once the token has run past the last reservation, and it ends the walk.
        /// </summary>
        private const uint ERROR_NO_MORE_ITEMS = 259;

        [DllImport("httpapi.dll")]
        private static extern uint HttpInitialize(EPL_HTTP_API_VERSION version, uint flags, IntPtr pReserved);

        [DllImport("httpapi.dll")]
        private static extern uint HttpTerminate(uint flags, IntPtr pReserved);

        [DllImport("httpapi.dll")]
        private static extern uint HttpQueryServiceConfiguration(IntPtr serviceHandle, EPL_HTTP_SERVICE_CONFIG_ID configId, ref EPL_HTTP_SERVICE_CONFIG_URLACL_QUERY pInput, int inputLength, IntPtr pOutput, int outputLength, out int returnLength, IntPtr pOverlapped);

        [DllImport("httpapi.dll")]
        private static extern uint HttpSetServiceConfiguration(IntPtr serviceHandle, EPL_HTTP_SERVICE_CONFIG_ID configId, ref EPL_HTTP_SERVICE_CONFIG_URLACL_SET pConfigInformation, int configInformationLength, IntPtr pOverlapped);

        [DllImport("httpapi.dll")]
        private static extern uint HttpDeleteServiceConfiguration(IntPtr serviceHandle, EPL_HTTP_SERVICE_CONFIG_ID configId, ref EPL_HTTP_SERVICE_CONFIG_URLACL_SET pConfigInformation, int configInformationLength, IntPtr pOverlapped);

        /// <summary>
        /// URL prefix and SDDL of every reservation, walked with QueryNext from token 0.
        /// </summary>
        public static Dictionary<string, string> Query()
        {
            // The prefix is used as the key through the indexer, so a repeated prefix keeps the
            // last SDDL read for it.
            var reservations = new Dictionary<string, string>();
            var query = new EPL_HTTP_SERVICE_CONFIG_URLACL_QUERY { QueryDesc = EPL_HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryNext };
            Initialize();
            try
            {
                // The token increments after each entry, so the loop ends only by the return below
                // or by an exception.
                for (; ; query.dwToken++)
                {
                    // This first call passes a null buffer of length 0 only to learn the needed
                    // size in size.
                    uint ret = HttpQueryServiceConfiguration(IntPtr.Zero, EPL_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, ref query, Marshal.SizeOf(query), IntPtr.Zero, 0, out int size, IntPtr.Zero);
                    if (ret == ERROR_NO_MORE_ITEMS)
                    {
                        return reservations;
                    }
                    // A too-small buffer is the expected answer here and is treated as success;
                    // any other error throws.
                    Check(ret == ERROR_INSUFFICIENT_BUFFER ? NO_ERROR : ret);

                    // Allocates exactly the size that the first call reported.
                    IntPtr pOutput = Marshal.AllocHGlobal(size);
                    try
                    {
                        Check(HttpQueryServiceConfiguration(IntPtr.Zero, EPL_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, ref query, Marshal.SizeOf(query), pOutput, size, out size, IntPtr.Zero));
                        // The string fields point into pOutput and are marshalled into managed
                        // strings here, before the buffer is freed.
                        var set = (EPL_HTTP_SERVICE_CONFIG_URLACL_SET)Marshal.PtrToStructure(pOutput, typeof(EPL_HTTP_SERVICE_CONFIG_URLACL_SET));
                        reservations[set.KeyDesc.pUrlPrefix] = set.ParamDesc.pStringSecurityDescriptor;
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pOutput);
                    }
                }
            }
            finally
            {
                Terminate();
            }
        }

        public static void Set(string url, string sddl)
        {
            // Passes both the prefix and the SDDL to the set call.
            Configure(url, sddl, true);
        }

        public static void Delete(string url)
        {
            // Only the prefix identifies the reservation, so the SDDL is left null.
            Configure(url, null, false);
        }

        private static void Configure(string url, string sddl, bool bSet)
        {
            var set = new EPL_HTTP_SERVICE_CONFIG_URLACL_SET();
            set.KeyDesc.pUrlPrefix = url;
            set.ParamDesc.pStringSecurityDescriptor = sddl;
            Initialize();
            try
            {
                // bSet picks between the set and delete calls, which share one signature and one
                // structure.
                Check(bSet
                    ? HttpSetServiceConfiguration(IntPtr.Zero, EPL_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero)
                    : HttpDeleteServiceConfiguration(IntPtr.Zero, EPL_HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero));
            }
            finally
            {
                Terminate();
            }
        }

        private static void Initialize()
        {
            // Asks for API version 1.0 in configuration mode.
            Check(HttpInitialize(new EPL_HTTP_API_VERSION { HttpApiMajorVersion = 1 }, HTTP_INITIALIZE_CONFIG, IntPtr.Zero));
        }

        private static void Terminate()
        {
            // The return code is ignored, so a failing terminate inside a finally block cannot
            // replace the exception already being thrown.
            HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
        }

        private static void Check(uint ret)
        {
            if (ret != NO_ERROR)
            {
                throw new Win32Exception((int)ret);
            }
        }

        /// <summary>
        /// One access-allowed entry granting generic execute per account, as netsh writes it:
        /// D:(A;;GX;;;S-1-1-0)
        /// </summary>
        public static string WriteSddl(IEnumerable<SecurityIdentifier> sids)
        {
            // The SIDs S-1-1-0 and S-1-5-32-544 give "D:(A;;GX;;;S-1-1-0)(A;;GX;;;S-1-5-32-544)",
            // while an empty sequence gives just "D:".
            return "D:" + string.Concat(sids.Select(sid => $"(A;;GX;;;{sid})"));
        }

        /// <summary>
        /// Names of the accounts the access-allowed entries name; an account without a name keeps its SID.
        /// </summary>
        public static List<string> ReadSddl(string sddl)
        {
            var names = new List<string>();
            // RawSecurityDescriptor parses the SDDL string and throws if it is malformed.
            foreach (GenericAce ace in new RawSecurityDescriptor(sddl).DiscretionaryAcl)
            {
                // Deny entries and every other ACE type are skipped, so only accounts that are
                // granted access are listed.
                if (ace is CommonAce allowed && allowed.AceType == AceType.AccessAllowed)
                {
                    try
                    {
                        // Translates the SID to a "DOMAIN\name" account form.
                        names.Add(allowed.SecurityIdentifier.Translate(typeof(NTAccount)).Value);
                    }
                    catch (IdentityNotMappedException)
                    {
                        // Falls back to the SID string, which UrlDataCollection.Save recognises by
                        // its "S-1-" prefix and uses directly.
                        names.Add(allowed.SecurityIdentifier.Value);
                    }
                }
            }
            return names;
        }
    }
}
