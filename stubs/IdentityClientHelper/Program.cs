// Stand-in for the identity client program of part 040 (WPF, which does not run under Mono): a console
// program with 040's contract. Started as "Quadato.IdentityClient.exe --id <GUID>", it reads the calling
// parameter from the shared memory of that id, runs the command on the sign-in engine (EAuthorization
// stand-in): Init, then signin, signout, getAuthData or deleteBrowserCookies, then Exit, and ends with the
// status code as exit code.
using Quadato.IdentityClient.Common;
using Quadato.IdentityClient.Core;
using Quadato.IdentityClient.Core.Common;
using Newtonsoft.Json;
using System;

namespace Quadato.IdentityClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int i = Array.IndexOf(args, "--id");
            if (i < 0 || i + 1 >= args.Length || !Guid.TryParse(args[i + 1], out _))
            {
                return (int)IdentityStatusCode.ExitFaild;
            }
            Global.SharedMemoryId = args[i + 1];

            CallingParameter parameter = null;
            if (MemoryMappedAuthData.ReadCallingParameter(out string json) == IdentityStatusCode.Success)
            {
                parameter = JsonConvert.DeserializeObject<CallingParameter>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            if (string.IsNullOrWhiteSpace(parameter?.Command) || string.IsNullOrWhiteSpace(parameter.ClientId))
            {
                return (int)IdentityStatusCode.ExitFaild;
            }
            EHttpClient.ProxyConfiguration = parameter.ProxyConfig;
            Global.Locale = parameter.Locale;

            var options = new EplAuthOptions
            {
                ClientId = parameter.ClientId,
                Command = parameter.Command,
                Mode = parameter.Mode == "batch" ? ApplicationMode.Batch : ApplicationMode.Interactive,
                CachePath = parameter.CachePath,
            };
            EAuthorization auth = EAuthorization.GetInstance();
            IdentityResponse response = auth.Init(IntPtr.Zero, options);
            if (response.IsSuccess)
            {
                switch (options.Command)
                {
                    case "signin": response = auth.Signin(IntPtr.Zero, options.ClientId, options.Mode).Result; break;
                    case "signout": response = auth.Signout(IntPtr.Zero, options.ClientId, options.Mode).Result; break;
                    case "getAuthData": response = auth.GetAuthData(IntPtr.Zero, options.ClientId, options.Mode).Result; break;
                    case "deleteBrowserCookies": response = auth.DeleteBrowserCookies(IntPtr.Zero); break;
                    default: response = new IdentityResponse { StatusCode = IdentityStatusCode.ExitFaild }; break;
                }
            }
            auth.Exit(IntPtr.Zero, options.ClientId, response);
            return (int)response.StatusCode;
        }
    }
}
