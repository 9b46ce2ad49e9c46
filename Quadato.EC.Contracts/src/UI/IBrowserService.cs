/*
 * Flag enum naming browser dialogs, and a contract binding objects to JavaScript and setting start
 * URLs per dialog.
 */
using System;

namespace Quadato.EC.Contracts.UI
{
    [Flags]
    public enum DialogType
    {
        EcDesigner = 1,
        EcConfigurator = 2,
        /// <summary>
        /// All equals EcDesigner | EcConfigurator (1 | 2 = 3), so it selects both dialogs.
        /// </summary>
        All = 3,
        TypicalDialog = EcDesigner,
        Configurator = EcConfigurator,
        Both = All
    }

    public interface IBrowserService
    {
        void BindObjectToJavaScript(DialogType type, string nameOfJavascriptClass, Object obj);
        void SetStartUrl(DialogType ecDesigner, string url);
    }
}
