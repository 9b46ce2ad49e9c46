/*
 * Builds portal URLs for manifest files and manifest items, and downloads items with optional
 * checksum verification and a check for portal error replies. Both URL builders pass their result
 * through changeFileServer. While the shared DataPortalUtils flag is unset, that method POSTs a
 * file-server-config request and caches any returned SlaveServer value. It then rewrites URLs that
 * contain portal.php so they point at that slave server. getManifestItem gets its address from
 * getManifestItemDownloadLink, and needs pi.DownloadedFilePath set, either by its own download or
 * beforehand when asyncDownloadImport is true.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;

using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.System;
using Quadato.SOA.Utils;
using LorroVo.Utils;

namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// implementation of Web Services for the Quadato Data Portal Extension
    /// portal action is not performed in parallel!!
    /// </summary>
    public class EDataManifestStore : ManifestStore
    {
        private String mPortalUrl;

        /// <summary>
        /// Seconds, shared by all instances; CreateRequest turns 310 into 310000.
        /// </summary>
        private static int mTimeoutSeconds = 310;
        private static String mUserAgent = "P8";
        /// <summary>
        /// Added as the PHPSESSID parameter only when non-null and non-empty; the constructor may
        /// store null.
        /// </summary>
        private String mPhpSessId = "";

        /// <summary>
        /// Constructor of a parameter access object
        /// </summary>
        /// <param name="portalUrl">the Quadato Data Portal Extension Portal URL</param>
        /// <param name="phpSessId">the phpsessid to use this url, can be null or empty, session id will be added the portal url</param>
        public EDataManifestStore(String portalUrl, String phpSessId)
        {
            mPortalUrl = portalUrl;
            mPhpSessId = phpSessId;
        }


        /// <summary>
        /// With auto-redirect off, a redirect reply is returned as the response itself instead of
        /// being followed. Disabling Expect100Continue sends POST bodies without waiting for a 100
        /// Continue.
        /// </summary>
        private static HttpWebRequest CreateRequest(String url)
        {
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.ServicePoint.Expect100Continue = false;
			request.ServicePoint.UseNagleAlgorithm = false;
			request.UserAgent = mUserAgent;
			request.AllowAutoRedirect = false;
            // http request timeout is milli seconds
			request.Timeout = 1000 * mTimeoutSeconds;
            return request;
        }

        /// <summary>
        /// Takes the text between the first exact opening tag and the first closing tag, so
        /// attributes on the tag are not matched. Example: buffer "&lt;A&gt;x&lt;/A&gt;" and tag
        /// "A" give start 0+3=3 and stop 4, so sValue is "x". An empty element gives stop equal to
        /// start, so it returns false and sValue is left unchanged. The buffer is passed by ref but
        /// is never modified.
        /// </summary>
        public bool getXmlValue(ref String sXmlBuffer, String sXmlTag, ref String sValue)
        {
            int nTagStart = sXmlBuffer.IndexOf("<" + sXmlTag + ">") + ("<" + sXmlTag + ">").Length;
            int nTagStop = sXmlBuffer.IndexOf("</" + sXmlTag + ">");
            if (nTagStop > nTagStart)
            {
                sValue = sXmlBuffer.Substring(nTagStart, nTagStop - nTagStart);
                return true;
            }
            return false;
        }

        public bool changeFileServer(ref String portalUrl)
        {
            if (DataPortalUtils.IsSlaveServerChecked == false)
            {
                string version = new Quadato.DorvaLix.System.EplApplication().Version;
                string url = portalUrl;
                HttpWebRequest request = CreateRequest(url);
                request.Referer = url;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = new CookieContainer();
                using (Stream stream = request.GetRequestStream())
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // The form body sends the action and the application version, then the
                    // protocol version and the optional session id.
                    writer.Write("action={0}&ev={1}", System.Web.HttpUtility.UrlEncode("user-fileserverconfig"), System.Web.HttpUtility.UrlEncode(version));
                    writer.Write("&" + Protocol.VersionAsCgiParameter);
                    if (mPhpSessId != null && mPhpSessId.Length > 0)
                    {
                        writer.Write("&PHPSESSID={0}", System.Web.HttpUtility.UrlEncode(mPhpSessId));
                    }
                    writer.Close();
                    stream.Close();

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        Encoding encoding = Encoding.GetEncoding("utf-8");
                        StreamReader sr = new System.IO.StreamReader(responseStream, encoding);
                        string strResult = sr.ReadToEnd();
                        string strSlaveServer = "";
                        // The return value is ignored: if the tag is missing, strSlaveServer stays
                        // "" and SlaveServer is cleared.
                        getXmlValue(ref strResult, "SlaveServer", ref strSlaveServer);
                        if (!string.IsNullOrEmpty(strSlaveServer))
                        {
                            DataPortalUtils.SlaveServer = strSlaveServer;
                        }
                        else
                        {
                            DataPortalUtils.SlaveServer = string.Empty;
                        }
                        sr.Close();
                        responseStream.Close();
                    }
                    DataPortalUtils.IsSlaveServerChecked = true;
                }
            }

            // With no slave server cached, the URL is returned unchanged.
            if (!String.IsNullOrEmpty(DataPortalUtils.SlaveServer))
            {
                String baseLinkPortalName = @"portal.php";
                int idx = portalUrl.IndexOf(baseLinkPortalName);

                // Only the text after portal.php is kept and joined straight to SlaveServer. For
                // example, "base/portal.php?a=1" with SlaveServer "S" becomes "S?a=1&slaveMode=1".
                // If portal.php is at position 0 or absent, nothing is rewritten.
                if (idx > 0)
                {
                    // only get path without base url
                    portalUrl = DataPortalUtils.SlaveServer + portalUrl.Substring(idx + baseLinkPortalName.Length) + @"&slaveMode=1";
                }
            }

            return true;
        }

        public override string getManifestUrl(string manifestFile)
        {
            // Drops any query from the configured portal URL and keeps its scheme, host and path.
            String portalBaseUrl = new UriBuilder(mPortalUrl) { Query = "" }.Uri.AbsoluteUri;

            String strManifestFile = System.Web.HttpUtility.UrlEncode(manifestFile);
            String parameters = 
                "action=item-get&" +
                "type=manifest&" +
                "lang=" + DataPortalUtils.GetGuiLanguage() + "&" +
                "locator=" + strManifestFile + "&" +
                Protocol.VersionAsCgiParameter;

            if (mPhpSessId != null && mPhpSessId != "")
            {
                // The session id is appended as stored, without URL encoding.
                parameters += "&" + "PHPSESSID=" + mPhpSessId;
            }

            String url = portalBaseUrl + "?" + parameters;

            // Any failure of the slave lookup, such as a network error or timeout, surfaces as a
            // BaseException at Error level that carries only the original message.
            try
            {
                changeFileServer(ref url);
            }
            catch (System.Exception err)
            {
                throw new BaseException(err.Message, MessageLevel.Error);
            }

            return url;
        }

        public override string getManifestItemDownloadLink(PackageItem pi, String partnr, String baseUrl = "")
        {
            // An empty or whitespace baseUrl falls back to the stored base-URL setting. Either
            // value is joined to "portal.php" with no separator added.
            var actBaseUrl = string.IsNullOrWhiteSpace(baseUrl) ? (new Settings()).GetStringSetting(SettingsPaths.SETTING_BASEURL, 0) : baseUrl;

            var downloadLink = PortalLogin.updateUrl(actBaseUrl + "portal.php?action=item-get&" +
                "type=" + pi.Type + "&name=" + System.Web.HttpUtility.UrlEncode(pi.Name) + "&" +
                "lang=" + DataPortalUtils.GetGuiLanguage() + "&" +
                "locator=" + System.Web.HttpUtility.UrlEncode(pi.Locator) + "&" +
                "partnr=" + System.Web.HttpUtility.UrlEncode(partnr) + "&" +
                Protocol.VersionAsCgiParameter);
            // Unlike getManifestUrl, exceptions from the slave lookup propagate unchanged here.
            changeFileServer(ref downloadLink);
            return downloadLink;
        }

        /// <summary>
        /// Download a single file from the manifest file
        /// </summary>
        /// <param name="targetFilename">the target filename</param>
        /// <param name="pi">the package item from the manifest file</param>
        /// <param name="partnr">the order-no from the manifest file</param>
        /// <param name="progress">the progressbar tool, or null if not used</param>
        /// <param name="verifyChecksum">flag to indicate if checksum shall be verified</param>
        /// <param name="asyncDownloadImport">if true, do not download the file here, but do checksum verification if verifyChecksum is set</param>
        public override void getManifestItem(string targetFilename, PackageItem pi, String partnr, Progress progress, bool verifyChecksum, bool asyncDownloadImport)
        {
            try
            {
                // When asyncDownloadImport is true, targetFilename is unused and
                // pi.DownloadedFilePath must already name the file.
                if (!asyncDownloadImport)
                {
                    Quadato.SOA.Utils.Web.downloadFile(new System.Uri(getManifestItemDownloadLink(pi, partnr)), targetFilename, progress);
                    pi.DownloadedFilePath = targetFilename;
                }

                if (verifyChecksum)
                {
                    FileInfo tempFileInfo = new FileInfo(pi.DownloadedFilePath);

                    // A mismatch only flags the item and returns. The file is left in place, and
                    // the portal error check below is skipped.
                    if (!ChecksumHelper.getSingleton().verifyChecksum(tempFileInfo, pi.Checksum))
                    {
                        pi.ChecksumError = true;
                        return;
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }

            // A canceled download skips the error check, so a partial file is neither inspected
            // nor deleted.
            if (progress == null || !progress.Canceled())
            {
                // handle error strings returned from the portal
                bool errorCheckOnly = true;

                // no pure error checking for picture downloads, which are returned as xml and resized!
                if (pi.Type == "picture" || pi.Type == "document" || pi.Type == "project" || pi.Type == "gmacro" ||
                    pi.Type == "macro3d" || pi.Type == "contour")
                {
                    errorCheckOnly = false;
                }

                // errorCheckOnly is false for the listed item types and true for all others. When
                // XmlMessage reports a message, the downloaded file is deleted and its text is
                // thrown as an Error-level BaseException.
                XmlMessage msg = new XmlMessage(pi.DownloadedFilePath, errorCheckOnly, "");
                if (msg.HasMessage)
                {
                    // delete the invalid download first!
                    if (File.Exists(pi.DownloadedFilePath))
                    {
                        File.Delete(pi.DownloadedFilePath);
                    }

                    throw new BaseException(msg.Message, MessageLevel.Error);
                }
            }
        }
    }
}
