/*
 * Computes MD5 checksums of files and checks them against expected values, all through one shared,
 * lazily created instance. getSingleton creates that instance under a lock on its first call.
 * getChecksum hashes the file contents with the instance's MD5 object and renders the digest as
 * lowercase hex. verifyChecksum recomputes that value and compares it with the expected one,
 * ignoring case.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace LorroVo.Utils
{
    public class ChecksumHelper
    {
        /// <summary>
        /// Two lowercase hex digits per byte, so the 16-byte MD5 digest becomes a 32-character
        /// string.
        /// </summary>
        private const string HEX_FORMAT = "x2";

        /// <summary>
        /// Created on the first getSingleton call and then returned to every later caller.
        /// </summary>
        private static ChecksumHelper m_singleton = null;
        private static Object m_lockObject = "";

        /// <summary>
        /// A single hash object is shared by all callers of the singleton.
        /// </summary>
        private MD5 m_md5;

        private ChecksumHelper()
        {
            m_md5 = MD5.Create();
        }

        public static ChecksumHelper getSingleton()
        {
            lock(m_lockObject)
            {
                if ( m_singleton == null)
                {
                    m_singleton = new ChecksumHelper();
                }
            }
            return m_singleton;
        }

        public String getChecksum(FileInfo fileInfo)
        {
            if( fileInfo != null && fileInfo.Exists)
            {
                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    byte[] bytes;
                    // All callers use the same MD5 object, so hashing is serialized on it to keep
                    // concurrent calls from sharing its internal state.
                    lock (m_md5)
                    {
                        bytes = m_md5.ComputeHash(fileStream);
                    }
                    fileStream.Close();

                    StringBuilder stringBuilder = new StringBuilder();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        stringBuilder.Append(bytes[i].ToString(HEX_FORMAT));
                    }

                    return stringBuilder.ToString();
                }
            }

            // A null or nonexistent file yields null instead of throwing.
            return null;
        }

        public bool verifyChecksum(FileInfo fileInfo, String checksum)
        {
            String currChecksum = getChecksum(fileInfo);
            // Both values must be non-empty, so a missing file or an empty expected value always
            // fails. Otherwise "AB12" matches "ab12".
            if (!String.IsNullOrEmpty(currChecksum) && !String.IsNullOrEmpty(checksum) &&
                 StringComparer.OrdinalIgnoreCase.Compare(currChecksum, checksum) == 0)
                 return true;

            return false;
        }

    }
}
