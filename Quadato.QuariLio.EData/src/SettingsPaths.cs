/*
 * Keeps the add-in's per-user settings paths and stores the portal login and proxy passwords
 * encrypted in the user settings. The password properties read and write the settings tree at
 * index 0 on every access, with nothing cached. Setting passes text through a private encrypt
 * helper: UTF-16 bytes, Windows data protection for the current user, then Base64. Getting
 * reverses those steps. Each password's own setting path is passed as the extra entropy, so a
 * value copied from one setting to the other does not decrypt.
 */
namespace Quadato.QuariLio.EData
{
    using Quadato.DorvaLix.Base;
    public class SettingsPaths
    {
        /// <summary>
        /// Paths into the settings tree, used with the Settings class at index 0 by this class and
        /// by the other add-in classes.
        /// </summary>
        public static string SETTING_USER = "USER.QuariLio.EData.USER";
        public static string SETTING_PASSWORD = "USER.QuariLio.EData.PASSWORD";
        public static string SETTING_BASEURL = "USER.QuariLio.EData.DataPortalEpulse";
        public static string SETTING_TIMEOUT = "USER.QuariLio.EData.TIMEOUT";
        /// <summary>
        /// Default for the timeout setting, kept as text like the other settings values.
        /// </summary>
        public static string TIMEOUT_DEFAULT = "10";
        public static string SETTING_PROXYADDRESS = "USER.QuariLio.EData.PROXY.ADDRESS";
        public static string SETTING_PROXYPORT = "USER.QuariLio.EData.PROXY.PORT";
        public static string SETTING_PROXYDOMAIN = "USER.QuariLio.EData.PROXY.DOMAIN";
        public static string SETTING_PROXYPASSWORD = "USER.QuariLio.EData.PROXY.PASSWORD";
        public static string SETTING_PROXYUSER = "USER.QuariLio.EData.PROXY.USER";
        public static string SETTING_PROXYOPTION = "USER.QuariLio.EData.PROXY.OPTION";
        public static string SETTING_SECURITY_SHOWSECURITY_OPTIONS = "USER.QuariLio.EData.Security.ShowSecurityOptions";
        public static string SETTING_SECURITY_VERIFYCHECKSUM = "USER.QuariLio.EData.Security.VerifyChecksum";
        public static string SETTING_ASYNC_DOWNLOADER_START_AUTOMATICALLY = "USER.QuariLio.EData.AsyncDownloader.StartAutomatically";
        public static string SETTING_DOWNLOAD_OPTIONAL_DATA = "USER.QuariLio.EData.ImportConfirm.AdditionalData";


        /// <summary>
        /// Reads return an empty string when nothing is stored or when decryption fails, for
        /// example for a value written by another Windows user. A failed encryption on write stores
        /// an empty string, which then reads back as no proxy password.
        /// </summary>
        public static string ProxyPassword
        {
            get
            {
                Settings s = new Settings();
                string encString = s.GetStringSetting(SETTING_PROXYPASSWORD, 0);
                string res = "";
                if (encString.Length > 0) // there is an stored proxy password
                {
                    res = DecryptString(encString, SETTING_PROXYPASSWORD);
                }
                return res;
            }
            set
            {
                string encString = EncryptString(value, SETTING_PROXYPASSWORD);
                Settings s = new Settings();
                s.SetStringSetting(SETTING_PROXYPASSWORD, encString, 0);

            }
        }
        
        /// <summary>
        /// Works like ProxyPassword but uses its own setting path as entropy; an empty stored value
        /// is returned unchanged.
        /// </summary>
        public static string UserPassword
        {
            get
            {
                Settings s = new Settings();
                string encString = s.GetStringSetting(SETTING_PASSWORD, 0);
                if (encString.Length > 0) // there is an stored password
                {
                    encString = DecryptString(encString, SETTING_PASSWORD);
                }
                return encString;
                
            }
            set
            {
                string encString = EncryptString(value, SETTING_PASSWORD);
                Settings s = new Settings();
                s.SetStringSetting(SETTING_PASSWORD, encString, 0);

            }
        }  
        /// <summary>
        /// Key is not a cipher key here; it is passed as optional entropy and must be the same
        /// bytes that were used to protect the data.
        /// </summary>
        static byte[] DecryptString(byte[] cipherData, byte[] Key)
        {
            // Decrypt the data using DataProtectionScope.CurrentUser.
            return System.Security.Cryptography.ProtectedData.Unprotect(cipherData,
            Key,
            System.Security.Cryptography.DataProtectionScope.CurrentUser);
        }
        static byte[] EncryptString(byte[] clearText, byte[] Key)
        {
            // Encrypt the data using DataProtectionScope.CurrentUser. The result can be decrypted
            //  only by the same current user.
            return System.Security.Cryptography.ProtectedData.Protect(clearText,
            Key,
            System.Security.Cryptography.DataProtectionScope.CurrentUser);
        }

        /// <summary>
        /// Password is the setting path whose UTF-16 bytes become the entropy, for example 27
        /// characters of the user password path give 54 entropy bytes. Any failure returns an empty
        /// string; a cryptographic failure is also reported through BaseException at error level. A
        /// null clearText throws in GetBytes and also ends in the empty result.
        /// </summary>
        static string EncryptString(string clearText, string Password)
        {
            try
            {
                byte[] clearData = System.Text.Encoding.Unicode.GetBytes(clearText);
                byte[] Key = System.Text.Encoding.Unicode.GetBytes(Password);

                return System.Convert.ToBase64String(EncryptString(clearData, Key));
            }
            catch (System.Security.Cryptography.CryptographicException ce)
            {
                new BaseException(ce.Message, MessageLevel.eError).FixMessage();
            }
            catch { }

            return "";
        }
        /// <summary>
        /// Base64 decoding, unprotecting and UTF-16 decoding all run inside the try, so text that
        /// is not valid Base64 and data from another user or entropy both give an empty string.
        /// </summary>
        static string DecryptString(string cipherText, string Password)
        {
            try
            {
                byte[] cipherData = System.Convert.FromBase64String(cipherText);
                byte[] Key = System.Text.Encoding.Unicode.GetBytes(Password);
                byte[] trimCipherData = DecryptString(cipherData, Key);
                return System.Text.Encoding.Unicode.GetString(trimCipherData);
            }
            catch (System.Security.Cryptography.CryptographicException ce)
            {
                new BaseException(ce.Message, MessageLevel.eError).FixMessage();
            }
            catch { }
            return "";
        }
        
    }

}
