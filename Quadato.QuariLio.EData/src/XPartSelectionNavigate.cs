/*
 * Handles portal navigation during part selection and reports "Result" and "CloseSelf" to the
 * caller. The Link parameter decides the branch: an api-selectPart request imports one part and
 * fills part parameters into the context, an api-importPart request imports a manifest and clears
 * the basket, and a direct .manifest.xml link is imported as it is. Each branch first sets a fresh
 * shared EDataPortalProxy built from the URL parameter. An OnlyOnce guard makes nested calls do
 * nothing.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using System;
using System.Collections.Generic;

namespace Quadato.QuariLio.EData
{
    class XPartSelectionNavigate : IEplAction
    {
        /// <summary>
        /// Set by fillEDataPortalProxy. That method must run before handleSelectRequest or any
        /// proxy use, because the field is null until then.
        /// </summary>
        private EDataPortalProxy m_edpProxy;
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool close_self = false;
            bool result = false;

            Context ctx = new Context();
            // Only the outermost call gets past this guard. A nested call does nothing and adds
            // neither Result nor CloseSelf.
            using (OnlyOnce lck = new OnlyOnce())
            {
                if (lck.allowEntry())
                {
                    String original_url_string = String.Empty;
                    String closedialog_url_string = String.Empty;
                    oActionCallingContext.GetParameter("Link", ref original_url_string);
                    // Link is the URL being navigated to. URL is the portal address used to build
                    // the proxy and, in the select branch, to supply the session id.
                    oActionCallingContext.GetParameter("URL", ref closedialog_url_string);

                    // A malformed Link, or in the first two branches a malformed URL, makes the
                    // Uri constructor throw.
                    UrlQuery original_url = new UrlQuery(new Uri(original_url_string), true);
                    // This checks that the action key has exactly the value api-selectPart, not
                    // only that the key is present.
                    if (original_url.contains("action", "api-selectPart"))
                    {
                        result = true;
                        fillEDataPortalProxy( closedialog_url_string );
                        UrlQuery closedialog_url = new UrlQuery(new Uri(closedialog_url_string), true);

                        // Here the session id comes from the URL parameter and is optional. The
                        // import branch reads it from Link without checking.
                        if (closedialog_url.contains("PHPSESSID"))
                        {
                            m_edpProxy.setPhpSessId(closedialog_url.getValue("PHPSESSID"));
                        }
                        
                        String partno = original_url.getValue("partnr");
                        String manifestloc = original_url.getValue("manifest");
                        string pt = original_url.contains("parttype") ? original_url.getValue("parttype") : "";
                        int pt_as_int = 1; //default to 1, article
                        int pt_tmp = 1; //default to 1, article
                        // parttype "2" gives 2; a missing or non-numeric value keeps the default
                        // of 1.
                        if (Int32.TryParse(pt, out pt_tmp))
                        {
                            pt_as_int = pt_tmp;
                        }
                        if (handleSelectRequest(m_edpProxy.EDataManifestStore.getManifestUrl(manifestloc), partno, pt_as_int, ref ctx))
                        {
                            close_self = true;
                        }
                        // Every parameter collected in ctx is copied to the caller, whether or not
                        // the selection succeeded.
                        foreach (string name in ctx.GetParameters()) { string value = ""; ctx.GetParameter(name, ref value); oActionCallingContext.AddParameter(name, value); }
                    }
                    else if (original_url.contains("action", "api-importPart"))
                    {
                        result = true;
                        Uri closedialog_url = new Uri(closedialog_url_string);
                        fillEDataPortalProxy( closedialog_url_string );
                        String manifestloc = original_url.getValue("manifest");

                        String phpsessid = original_url.getValue("PHPSESSID");
                        m_edpProxy.setPhpSessId(phpsessid);
                        if (m_edpProxy.handleImportRequest(m_edpProxy.EDataManifestStore.getManifestUrl(manifestloc), ""))
                        {
                            // The basket is cleared only after a successful import.
                            m_edpProxy.clearBasket();

                            close_self = true;
                        }
                    }
                    else if (original_url_string.EndsWith(".manifest.xml", StringComparison.OrdinalIgnoreCase))
                    {
                        fillEDataPortalProxy( closedialog_url_string );
                        result = true;
                        if (m_edpProxy.handleImportRequest(original_url_string, ""))
                        {
                            close_self = true;
                        }
                    }

                    // Result is "1" for any of the three recognised requests, even when the import
                    // failed. CloseSelf is "1" only when it succeeded.
                    oActionCallingContext.AddParameter("Result", result ? "1" : "0");
                    oActionCallingContext.AddParameter("CloseSelf", close_self ? "1" : "0");
                }
            }

            return true;
        }

        public void fillEDataPortalProxy( string portalUrl ) {
            // This replaces the process-wide proxy instance, so any code that calls getInstance
            // afterwards gets this new proxy.
            EDataPortalProxy.setInstance( new EDataPortalProxy( portalUrl ) );
            m_edpProxy = EDataPortalProxy.getInstance();
        }

        /// <summary>
        /// Imports the manifest and asserts that exactly the requested part arrived. It then fills
        /// the context with that part's data. It returns false if the import fails or if filling
        /// the context throws.
        /// </summary>
        public bool handleSelectRequest(String manifestfile, String partNumber,
            int partType, ref Context oActionCallingContext)
        {
            String receivedUniqueID = "";
            W3.Utils.Manifest man = new W3.Utils.Manifest();
            if (m_edpProxy.handleImportRequest(manifestfile, ref man, "", false, false, false))
            {
                W3.Utils.ReceivedObjects parts = new W3.Utils.ReceivedObjects();
                parts.interpretManifestAsParts(ref man);

                EplAssert asserter = new EplAssert();
                List<W3.Utils.ReceivedPart> all = parts.getAllParts();
                asserter.Assert(all.Count <= 1, "Received more than one part!");

                bool found = false;
                foreach (var current in all)
                {
                    if (current.PartNr == partNumber)
                    {
                        found = true;
                        receivedUniqueID = current.UniqueID;
                    }
                }

                asserter.Assert(found, "Correct part was not received.");
                try
                {
                    // assignPartNumber has already shown the error, so the exception is turned
                    // into a false result here.
                    assignPartNumber(partNumber, receivedUniqueID, partType, ref oActionCallingContext);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        void assignPartNumber(String partNumber, String uniqueid, int partType, ref Context oActionCallingContext)
        {
            // Always true, so createPartFillContext is always asked to create a unique id.
            bool create_uniqueid = true;
            try
            {
                W3.Utils.ActionProxy ap = new W3.Utils.ActionProxy();
                // partNumber is passed by reference, so the call may change it.
                ap.createPartFillContext(ref partNumber, uniqueid, partType, create_uniqueid, ref oActionCallingContext);
            }
            catch (Exception ex)
            {
                Quadato.SOA.Utils.EMessageBox.ShowError(null, ex.Message, Properties.Resources.DataPortalError);
                // The exception is rethrown after the message so that handleSelectRequest returns
                // false.
                throw;
            }
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "XPartSelectionNavigate";
            Ordinal = 20;
            return true;
        }

        /// <summary>
        /// A counter shared by all instances: the constructor increments it and Dispose decrements
        /// it. The outer Execute raises it to 1 and is allowed in; a nested Execute raises it to 2
        /// and is refused until its own Dispose brings it back to 1.
        /// </summary>
        class OnlyOnce : IDisposable
        {
            private static int mRefCount = 0;
            public OnlyOnce()
            {
                ++mRefCount;
            }

            public void Dispose()
            {
                --mRefCount;
            }

            public bool allowEntry()
            {
                return mRefCount == 1;
            }
        }
    }
}
