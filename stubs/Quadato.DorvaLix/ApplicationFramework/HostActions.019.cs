// Host stand-in (not the real platform): the host's own actions that add-ins run by name. ActionManager registers
// every action class of this stand-in once, under its OnRegister name, beside the add-ins' actions (theirs win).
// The actions here serve the data-portal add-in (019): they act on the in-memory model and log each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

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

    /// <summary>The local data-portal data version (setting USER.QuariLio.EData.EdpDataVersion): action=GetEdpDataVersion / SetEdpDataVersion.</summary>
    class EDPUtilityAction : HostAction
    {
        private const string SETTING = "USER.QuariLio.EData.EdpDataVersion";

        protected override bool Run(ActionCallingContext ctx)
        {
            switch (Get(ctx, "action"))
            {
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
