/*
 * Runs a headless project-building job: the parameter string is parsed into a batch parameter
 * dictionary, and an offscreen browser loads the silent-mode page and calls its entry-point script
 * function with those parameters. The page address comes from a user setting, or from a built-in
 * default when that setting does not exist. Failures are reported through the message mechanism
 * instead of being thrown to the caller.
 */
using System;
using System.Windows.Threading;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EC;
using Quadato.IxmeZo.ECCloud.DispatchingHelper;
using Quadato.IxmeZo.ECCloud.UI;

namespace Quadato.IxmeZo.ECCloud
{
    public class BatchRunner
    {
        public static void ExecuteProjectBuilder(string parameters)
        {
            try
            {
                var batchParameter = new BatchParameterDictionary();
                batchParameter.ParseParameters(parameters);
                // The using block disposes the offscreen browser once RunOffscreenJs returns or
                // throws.
                using (var browserCaller = new OffscreenBrowserCallCloud())
                {
                    browserCaller.RunOffscreenJs(GetWebAddress(), "silentMode.entryPoint", batchParameter);
                }
            }
            catch (BaseException bex)
            {
                bex.FixMessage();
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Error).FixMessage();
            }
        }

        private static string GetWebAddress()
        {
            var setting = new Settings();
            if (!setting.ExistSetting("USER.Quadato@IxmeZo@ECCloud.URL.Silentmode"))
            {
                return "https://projectbuilder.example/silentmode";
            }

            return setting.GetStringSetting("USER.Quadato@IxmeZo@ECCloud.URL.Silentmode", 0);
        }
    }
}
