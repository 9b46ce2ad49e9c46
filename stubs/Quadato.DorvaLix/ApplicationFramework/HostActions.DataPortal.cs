// Host stand-in (not the real platform): the host's own actions that add-ins run by name. ActionManager registers
// every action class of this stand-in once, under its OnRegister name, beside the add-ins' actions (theirs win).
// The actions here serve the data-portal add-in (019): they act on the in-memory model and log each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.MasterData;

namespace Quadato.DorvaLix.ApplicationFramework
{
    public partial class ActionManager
    {
        private static bool s_hostActionsRegistered;

        public ActionManager()
        {
            lock (s_actions)
            {
                if (s_hostActionsRegistered)
                    return;
                s_hostActionsRegistered = true;
                foreach (Type type in typeof(ActionManager).Assembly.GetTypes().Where(t => typeof(IEplAction).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
                {
                    var action = (IEplAction)Activator.CreateInstance(type, true);
                    string name = "";
                    int ordinal = 0;
                    if (action.OnRegister(ref name, ref ordinal) && !s_actions.ContainsKey(name))
                        s_actions[name] = new Action(name, action);
                }
            }
        }
    }

    /// <summary>A host action that logs each call with its parameters ("Name a=b c=d") to <see cref="Log"/>.</summary>
    public abstract class HostAction : IEplAction
    {
        public static readonly List<string> Log = new List<string>();

        public bool Execute(ActionCallingContext ctx)
        {
            lock (Log)
                Log.Add(GetType().Name + string.Concat(ctx.GetParameters().Select(p => { string v = ""; ctx.GetParameter(p, ref v); return " " + p + "=" + v; })));
            return Run(ctx);
        }

        protected virtual bool Run(ActionCallingContext ctx) { return true; }

        protected static string Get(ActionCallingContext ctx, string strName)
        {
            string value = "";
            ctx.GetParameter(strName, ref value);
            return value;
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = GetType().Name;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties) { }
    }

    /// <summary>Opens the data-portal navigator (here: only logged).</summary>
    class XDataPortalNavigatorInit : HostAction { }

    /// <summary>Shows the portal page "URL" for part selection (here: only logged).</summary>
    class EDPWebViewPartSelection : HostAction { }

    class EDPWebViewBarLoadPageAction : HostAction { }

    class EDPWebViewBarCallJSAction : HostAction { }

    class XEsSettingsMasterDlgAction : HostAction { }

    /// <summary>The local data-portal data version (setting USER.QuariLio.EData.EdpDataVersion): action=GetEdpDataVersion / SetEdpDataVersion;
    /// action=CreateChecksumList writes the zip "filename" holding parts.xml: each part of the parts database with an MD5 of its properties.</summary>
    class EDPUtilityAction : HostAction
    {
        private const string SETTING = "USER.QuariLio.EData.EdpDataVersion";

        protected override bool Run(ActionCallingContext ctx)
        {
            switch (Get(ctx, "action"))
            {
                case "CreateChecksumList":
                    var list = new XElement("parts", new MDPartsDatabase().Parts.Select(p => new XElement("part", new XAttribute("P_ARTICLE_PARTNR", p.PartNr),
                        new XAttribute("checksum", string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(p.PartNr + "\t" + p.Properties.ARTICLE_UNIQUEID)).Select(b => b.ToString("x2")))))));
                    string staging = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(staging);
                    list.Save(Path.Combine(staging, "parts.xml"));
                    ZipFile.CreateFromDirectory(staging, Get(ctx, "filename"));
                    Directory.Delete(staging, true);
                    return true;
                case "GetEdpDataVersion":
                    ctx.AddParameter("EdpDataVersion", new Settings().GetStringSetting(SETTING, 0));
                    ctx.AddParameter("readonly", "0");
                    return true;
                case "SetEdpDataVersion":
                    new Settings().SetStringSetting(SETTING, Get(ctx, "EdpDataVersion"), 0);
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>Compares the part of the part XML "EDPFileIn" with the part of that number in the parts database: writes each differing
    /// attribute as JSON {"P_ARTICLE_X":[local value, file's value]} to "EDPFileOut" (a part not in the database: every attribute).</summary>
    class XPamCompareLocalWithEDPDataAction : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            var doc = new XmlDocument();
            doc.LoadXml(File.ReadAllText(Get(ctx, "EDPFileIn")));
            var edp = (XmlElement)doc.SelectSingleNode("//partsmanagement/part");
            MDPart part = new MDPartsDatabase().GetPart(edp.GetAttribute("P_ARTICLE_PARTNR"));
            var diffs = new Dictionary<string, string[]>();
            foreach (XmlAttribute attribute in edp.Attributes)
            {
                string local = part == null ? null : attribute.Name == "P_ARTICLE_PARTNR" ? part.PartNr
                    : typeof(MDPartsDatabaseItemPropertyList).GetProperty(attribute.Name.Substring(2))?.GetValue(part.Properties) as string;
                if (local != attribute.Value)
                    diffs[attribute.Name] = new[] { local, attribute.Value };
            }
            using (FileStream output = File.Create(Get(ctx, "EDPFileOut")))
                new DataContractJsonSerializer(diffs.GetType(), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true }).WriteObject(output, diffs);
            return true;
        }
    }

    /// <summary>Places the part "PartNr" as a device in the edited project: the project gets the part.</summary>
    class XDLInsertDeviceAction : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            Project project = new SelectionSet().GetCurrentProject(false);
            if (project == null)
                return false;
            new Article(project, Get(ctx, "PartNr"), Get(ctx, "PartVariant")).LoadFromMasterdata();
            return true;
        }
    }

    /// <summary>Assigns the part of the context's object to the selected devices (here: logged with the part number).</summary>
    class XEGActionAssignPart : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            var article = (ctx as StorableObjectContext)?.StorableObject as Article;
            if (article == null)
                return false;
            lock (Log)
                Log.Add("XEGActionAssignPart PartNr=" + article.PartNr);
            return true;
        }
    }

    /// <summary>Starts an editor interaction, e.g. Name=XMIaInsertMacro with a macro "filename" that must exist.</summary>
    class XGedStartInteractionAction : HostAction
    {
        protected override bool Run(ActionCallingContext ctx)
        {
            return Get(ctx, "Name") != "XMIaInsertMacro" || File.Exists(Get(ctx, "filename"));
        }
    }
}
