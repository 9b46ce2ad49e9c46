// Host stand-in: the configurator bridge's types that live in namespaces (part 003; not the real platform):
// the command-line helper, the licence manager instance, the translation helper.
using System;
using System.Collections.Generic;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.HEServices;

namespace Eplan.ECBridge
{
    public static partial class XEcCommandLineHelper
    {
        /// <summary>The switches of a host command line "/name:value ..." by name (any letter case).</summary>
        public static Dictionary<string, string> ParseCommandline(string strCommandLine)
        {
            var ctx = new ActionCallingContext();
            CommandLineInterpreter.Parse("_ " + strCommandLine, ctx);
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in ctx.GetParameters())
            {
                string value = "";
                ctx.GetParameter(name, ref value);
                result[name] = value;
            }
            return result;
        }
    }
}

namespace Quadato.ECBridge
{
    public partial class XEcLicenseManager
    {
        public static XEcLicenseManager Instance { get; } = new XEcLicenseManager();

        /// <summary>The host's licence always refuses.</summary>
        public bool CheckModuleLicense(Quadato.EC.Contracts.Common.EModuleType moduleType)
        {
            return false;
        }
    }
}

namespace Quadato.DorvaLix.DataModel
{
    public partial class XEcTranslationHelper
    {
        /// <summary>The dictionary entry whose text in the GUI language is the text.</summary>
        public MultiLangString TranslateTextFromGuiLanguage(string strText, Project project)
        {
            string gui = new Languages().GuiLanguage.GetString();
            return Translate.Lookup(strText, e => e.TryGetValue(gui, out string text) && text == strText);
        }
    }
}
