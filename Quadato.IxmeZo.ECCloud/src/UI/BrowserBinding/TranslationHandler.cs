/*
 * Passes the source language, the project languages and multilingual data as named parameters to
 * an export action. That action runs synchronously on the main thread.
 */
using System;
using System.Runtime.InteropServices;
using Quadato.DorvaLix.ApplicationFramework;
using Eplan.Net;

namespace Quadato.IxmeZo.ECCloud.UI.BrowserBinding
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TranslationHandler
    {
        public void ExportMissingWords(String languageSrc, String projectLanguages, String multilangData)
        {
            var actionCtx = new ActionCallingContext();
            actionCtx.AddParameter("srclanguage", languageSrc);
            actionCtx.AddParameter("languages", projectLanguages);
            actionCtx.AddParameter("multilangdata", multilangData);
            EMainThreadDispatcher.GetMainThreadDispatcher().Invoke(() =>
            {
                var cli = new CommandLineInterpreter();
                cli.Execute("XTrExportMisTransFromExtDataAction", actionCtx);
                
            });
        }
    }
}
