using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.EEplanInfoView
{
    /// <summary>
    /// Addresses of the tutorials bar, kept in host settings: the start address and the address saved when the
    /// bar was last cleared. The placeholder image ships beside the assembly.
    /// </summary>
    public static class EEplanInfoService
    {
        private const string StartAddressSetting = "USER.Quadato@IxmeZo@EEplanInfoView.StartAddress";
        private const string AddressSetting = "USER.Quadato@IxmeZo@EEplanInfoView.Address";

        public static string GetStartAddress()
        {
            return new Settings().GetStringSetting(StartAddressSetting, 0);
        }

        public static string GetAddress()
        {
            return new Settings().GetStringSetting(AddressSetting, 0);
        }

        public static void SetAddress(string sAddress)
        {
            new Settings().SetStringSetting(AddressSetting, sAddress, 0);
        }

        public static string GetEplanImage()
        {
            string sFolder = Path.GetDirectoryName(typeof(EEplanInfoService).Assembly.Location);
            return new Uri(Path.Combine(sFolder, "EEplanInfoView.svg")).ToString();
        }

        /// <summary>
        /// True when a GET of the address answers with a success status within 15 seconds.
        /// </summary>
        public static bool IsWebAddressReachable(string sAddress)
        {
            return Task.Run(() => IsWebAddressReachableInternal(sAddress)).Result;
        }

        private static async Task<bool> IsWebAddressReachableInternal(string sAddress)
        {
            try
            {
                using (var oHttpClient = new HttpClient())
                {
                    oHttpClient.Timeout = TimeSpan.FromSeconds(15);
                    var response = await oHttpClient.GetAsync(sAddress, HttpCompletionOption.ResponseHeadersRead);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
