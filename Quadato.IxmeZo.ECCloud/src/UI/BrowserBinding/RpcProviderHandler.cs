/*
 * Routes text commands from the browser. The command word is split off at the first space.
 * TranslateTextFromGuiLang is handled here by translating text on the main thread; any other
 * command is passed unchanged to the registered IRpcProvider.
 */
using System;
using System.Runtime.InteropServices;

using Quadato.EC.Contracts.Common;
using System.Collections.Generic;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.Base;
using Eplan.Net;
using Quadato.IxmeZo.EC;
using System.Windows.Threading;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class RpcProviderHandler
    {
        /// <summary>
        /// Example: "TranslateTextFromGuiLang Hello@de;fr" gives the command
        /// TranslateTextFromGuiLang and the context "Hello@de;fr". Input without a space becomes a
        /// command with an empty context.
        /// </summary>
        public String CallAction(String arg)
        {
            String commandStr, commandContext;
            const char separator = ' ';
            int commandEndsAt = arg.IndexOf(separator.ToString(), StringComparison.InvariantCulture);
            if (commandEndsAt != -1)
            {
                commandStr = arg.Substring(0, commandEndsAt);
                commandContext= arg.Substring(commandEndsAt + 1);
            }
            else
            {
                commandStr = arg;
                commandContext = String.Empty;
            }

            String result = "";

            var rpcProvider = InstanceRegistry.GetImplementationOrNull<IRpcProvider>();
            if (String.Compare(commandStr, "TranslateTextFromGuiLang", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = TranslateTextForGivenLanguages(commandContext);
            }
            else if (rpcProvider != null)
            {
                // The full original argument is forwarded, not only the context; an empty string
                // comes back when no provider is registered.
                result = rpcProvider.CallAction(arg);
            }

            return result;
        }

        /// <summary>
        /// Text before the first @ is translated into the languages listed after it and separated
        /// by ;. Input without @ returns null, and any part after a second @ is ignored.
        /// </summary>
        private static String TranslateTextForGivenLanguages(String arg)
        {
            var parameters = arg.Split('@');

            if (arg.IndexOf("@", StringComparison.InvariantCulture) == -1 && parameters.Length != 2)
            {
                return null;
            }

            MultiLangString mls = null;
            
            var cmd = new Action(() =>
            {
                var xEcTranslationHelper = new EplApi.DataModel.XEcTranslationHelper();
                var text = parameters[0];
                var languages = new List<string>(parameters[1].Split(';'));
                mls = xEcTranslationHelper.TranslateTextFromGuiLanguage(text,languages);
            });
            
            // Uses the main-thread dispatcher when one exists; otherwise the translation runs on
            // the calling thread.
            Dispatcher ecMainDispatcher = EMainThreadDispatcher.GetMainThreadDispatcher();
            if (ecMainDispatcher != null)
            {
                ecMainDispatcher.Invoke(cmd);
            }
            else
            {
                cmd.Invoke();
            }

            return mls.GetAsString();
        }
    }
}
