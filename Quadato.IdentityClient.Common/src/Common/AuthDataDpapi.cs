using Quadato.IdentityClient.Core.Common;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Quadato.IdentityClient.Common
{
    /// <summary>
    /// Class contains all want of Windows encryption of user data. Additioanlly, the encrypted string will be save as local file system file.
    /// </summary>
    public class AuthDataDpapi
    {
        private static readonly string DefaultOptionalEntropy = "<OPTIONAL_ENTROPY>";


        private static readonly DataProtectionScope Scope = DataProtectionScope.CurrentUser;

        /// <summary>
        /// Indicates that the cached encrypted user authentication data is still valid and no login has to be invoked.
        /// </summary>
        public static bool IsCachedUserAuthDataValid { get; internal set; } = false;


        /// <summary>
        /// Store authentication data encrypted.
        /// </summary>
        /// <param name="clientId">ClientId.</param>
        /// <param name="data"/>AuthenticationData.</param>
        public static void Store(string clientId, AuthenticationData data)
        {
            try
            {
                string strJson = data == null ? string.Empty : Utility.ConvertToJson(data);
                if (!string.IsNullOrWhiteSpace(strJson))
                {
                    try
                    {
                        string strProtected = AuthDataDpapi.ProtectData(strJson);
                        if (!string.IsNullOrWhiteSpace(strProtected))
                        {
                            AuthDataDpapi.TransmitAuthData(clientId, strProtected);
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Load encrypted authentication data.
        /// </summary>
        /// <param name="clientId">ClientId.</param>
        /// <param name="data"/>AuthenticationData.</param>
        /// <param name="bLoadMemoryTransmittedAuthData">Indicates that client listens to memory store updates by other instances on the same workstation.</param>
        public static void Load(string clientId, out AuthenticationData data, bool bLoadMemoryTransmittedAuthData = false)
        {
            try
            {
                string strEntropy = string.Empty;
                bool bAuthDataFromCache = false;

                // First try to read the encrypted auth data from the current memory mapped file.
                if (bLoadMemoryTransmittedAuthData)
                {
                    MemoryMappedAuthData.ReadAuthData(out strEntropy);
                }
                // Try to read the data from file.
                if (string.IsNullOrWhiteSpace(strEntropy))
                {
                    strEntropy = AuthDataDpapi.ReadFromFile();
                    bAuthDataFromCache = !string.IsNullOrWhiteSpace(strEntropy);
                }

                if (!string.IsNullOrWhiteSpace(strEntropy))
                {
                    AuthDataDpapi.GetClientAuthenticationData(strEntropy, clientId, bAuthDataFromCache, out data);
                }
                else
                {
                    data = new AuthenticationData { ClientId = clientId, StatusCode = IdentityStatusCode.IntegrityCheckFailedNoEncyrptedDataFound, 
                        Error = "No valid authentication data is available in the %appdata%\\QUADATO\\IdentityClient folder. Please delete this folder. Check that you have user read/write access to this folder. Update to the latest QUADATO License Client." };
                }
            }
            catch (Exception ex)
            {
                data = new AuthenticationData { ClientId = clientId, Error = ex.Message, StatusCode = IdentityStatusCode.IntegrityCheckFailed };
            }
        }


        /// <summary>
        /// Get the client Authentication data
        /// </summary>
        /// <param name="authData">Immediate AuthData read from cached key file.</param>
        /// <param name="clientId">ClientId.</param>
        /// <param name="bAuthDataFromCache">Indicates that the cached quadato auth data should be used.</param>
        /// <param name="data"/>Authentication data.</param>
        private static void GetClientAuthenticationData(string authData, string clientId, bool bAuthDataFromCache, out AuthenticationData data)
        {
            data = new AuthenticationData() { ClientId = clientId, StatusCode = IdentityStatusCode.IntegrityCheckFailed };

            string strEncryptedEntropy = string.Empty;
            if (!string.IsNullOrWhiteSpace(authData))
            {
                try
                {
                    // unwrap entropy for clientId for logging in client
                    strEncryptedEntropy = JsonConvert.DeserializeObject(authData, typeof(System.Collections.Generic.Dictionary<string, string>), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })
                        is System.Collections.Generic.Dictionary<string, string> dictionary ? dictionary.FirstOrDefault().Value : null;

                    if (!string.IsNullOrWhiteSpace(strEncryptedEntropy))
                    {
                        // decrypt the stored entropy.
                        string decStr = AuthDataDpapi.UnprotectData(strEncryptedEntropy);
                        if (!string.IsNullOrWhiteSpace(decStr))
                        {   // deserialize the authentication data from entropy
                            data = JsonConvert.DeserializeObject(decStr, typeof(AuthenticationData), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) as AuthenticationData;
                        }
                        else
                        {
                            data = new AuthenticationData { ClientId = clientId, StatusCode = IdentityStatusCode.IntegrityCheckFailed, Error = "Cached authentication data could not be decrypted." };
                        }
                    }
                }
                catch (Exception ex)
                {
                    data = new AuthenticationData { ClientId = clientId, StatusCode = IdentityStatusCode.IntegrityCheckFailed, Error = ex.Message };
                }
                finally
                {
                    if (data == null)
                    {
                        data = new AuthenticationData { StatusCode = IdentityStatusCode.IntegrityCheckFailed };
                    }

                    data.ClientId = clientId;

                    if (bAuthDataFromCache && !string.IsNullOrWhiteSpace(data.IdentityToken))
                    {
                        AuthDataDpapi.IsCachedUserAuthDataValid = true;
                    }
                }
            }
        }


        /// <summary>
        /// Transmit auth data to other concurrently running repl client instances and store them encrypted as file.
        /// </summary>
        /// <param name="clientId">Client ID of running QUADATO client instance using QUADATO Identiyu client library.</param>
        /// <param name="data"/>Encrypted data</param>
        private static void TransmitAuthData(string clientId, string data)
        {
            try
            {
                string strJson = string.Empty;
                try
                {
                    strJson = JsonConvert.SerializeObject(new System.Collections.Generic.Dictionary<string, string> { { clientId, data } }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error serializing authentication data. Error={ex.Message}");
                }

                if (!string.IsNullOrWhiteSpace(strJson))
                {
                    string cachePath = Cache.AuthDataCachePath;

                    using (Mutex mutex = new Mutex(false, "EIC_0AB5A4B1-F4D8-4FAC-ABBF-C966782CF727"))
                    {
                        bool bMutexAquired = false;
                        try
                        {
                            bMutexAquired = mutex.WaitOne();
                        }
                        catch (Exception) { }

                        if (bMutexAquired)
                        {
                            try
                            {
                                // Store encrypted auth data to disk.
                                try
                                {
                                    if (!File.Exists(cachePath))
                                    {
                                        FileInfo fileInfo = new FileInfo(cachePath);
                                        if (fileInfo.DirectoryName != null)
                                        {
                                            if (!Directory.Exists(fileInfo.DirectoryName))
                                            {
                                                Directory.CreateDirectory(fileInfo.DirectoryName);
                                            }
                                        }
                                    }
                                    // Write data to key file
                                    File.WriteAllText(cachePath, strJson);
                                }
                                catch (Exception) { }
                            }
                            finally
                            {
                                mutex.ReleaseMutex();
                            }
                        }
                        else
                        {
                            Global.Logger?.Error("Mutex object could not be acquired! Cache data will no be stored.");
                        }
                    }
                    Quadato.IdentityClient.Core.Common.MemoryMappedAuthData.SendAuthData(strJson);
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Read encrypted authdata cache file.
        /// </summary>
        private static string ReadFromFile()
        {
            string strAuthDataCache = string.Empty;

            // If authentication file exists.
            string cachePath = Cache.AuthDataCachePath;
            if (File.Exists(cachePath))
            {
                try
                {
                    using (Mutex mutex = new Mutex(false, "EIC_0AB5A4B1-F4D8-4FAC-ABBF-C966782CF727"))
                    {
                        bool bMutexAquired = false;
                        try
                        {
                            bMutexAquired = mutex.WaitOne();
                        }
                        catch (Exception) { }

                        if (bMutexAquired)
                        {
                            try
                            {
                                strAuthDataCache = File.ReadAllText(cachePath);
                            }
                            catch (Exception) { }
                            finally
                            {
                                mutex.ReleaseMutex();
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return strAuthDataCache;
        }



        #region Helpers

        /// <summary>ProtectData
        /// Encrypt a string.
        /// </summary>
        /// <param name="strData"/>Data.</param>
        /// <param name="optionalEntropy">OptionalEntropy for the DataEncryption. (If not used then DataProtection.DefaultOptionalEntropy).</param>
        public static string ProtectData(string strData, string optionalEntropy = null)
        {
            string strRet = string.Empty;
            try
            {
                strRet = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(Encoding.UTF8.GetBytes(strData),
                Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(optionalEntropy) ? DefaultOptionalEntropy : optionalEntropy), Scope));
            }
            catch (Exception) { }
            return strRet;
        }


        /// <summary>UnprotectData
        /// Decrypt a string.
        /// </summary>
        /// <param name="strData"/>Encoded base64 string.</param>
        /// <param name="optionalEntropy">OptionalEntropy for the DataEncryption. (If not used then DataProtection.DefaultOptionalEntropy).</param>
        public static string UnprotectData(string strData, string optionalEntropy = null)
        {
            string strRet = string.Empty;
            try
            {
                strRet = Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(strData),
                Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(optionalEntropy) ? DefaultOptionalEntropy : optionalEntropy), Scope));
            }
            catch (Exception) { }
            return strRet;
        }

        #endregion
    }
}
