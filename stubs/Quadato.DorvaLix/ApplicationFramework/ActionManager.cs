// Host stand-in: the registry of actions and the command-line interpreter (not the real platform).
using System;
using System.Collections.Generic;

namespace Quadato.DorvaLix.ApplicationFramework
{
    /// <summary>A registered action as the host hands it out.</summary>
    public partial class Action
    {
        private readonly IEplAction m_action;

        internal Action(string name, IEplAction action)
        {
            Name = name;
            m_action = action;
        }

        public string Name { get; private set; }

        public bool Execute(ActionCallingContext ctx)
        {
            return m_action.Execute(ctx ?? new ActionCallingContext());
        }
    }

    public partial class ActionManager
    {
        private static readonly Dictionary<string, Action> s_actions = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers an action under its name (the host does this for every action of a loaded add-in).</summary>
        public static void Register(string name, IEplAction action)
        {
            lock (s_actions)
                s_actions[name] = new Action(name, action);
        }

        public Action FindAction(string strActionName)
        {
            lock (s_actions)
            {
                Action action;
                return s_actions.TryGetValue(strActionName ?? "", out action) ? action : null;
            }
        }

        public Action FindAction(string strActionName, bool bSearchAlsoGlobal)
        {
            return FindAction(strActionName);
        }
    }

    public partial class CommandLineInterpreter
    {
        /// <summary>Runs a command line "ActionName /name:value ...".</summary>
        public bool Execute(string strCommandLine)
        {
            var ctx = new ActionCallingContext();
            string name = Parse(strCommandLine, ctx);
            return Execute(name, ctx);
        }

        /// <summary>Runs the action of that name, else opens the dialog registered under it (DialogModalResult "1" on OK).</summary>
        public bool Execute(string strAction, ActionCallingContext ctx)
        {
            Action action = new ActionManager().FindAction(strAction);
            if (action != null)
                return action.Execute(ctx);
            if (Quadato.ObsaDex.WPF.DialogBars.DialogRegistry.Find(strAction) == null)
                throw new Quadato.DorvaLix.Base.BaseException("Action not found: " + strAction, Quadato.DorvaLix.Base.MessageLevel.Error);
            ctx.AddParameter("DialogName", strAction);
            bool bOk = new Quadato.ObsaDex.WPF.DialogManager().DoModal(ctx);
            ctx.AddParameter("DialogModalResult", bOk ? "1" : "2");
            return bOk;
        }

        public bool IsExecutable(string strAction)
        {
            return new ActionManager().FindAction(strAction) != null;
        }

        /// <summary>Splits "Name /a:b /c:\"d e\"" into the name and the context's parameters.</summary>
        public static string Parse(string strCommandLine, ActionCallingContext ctx)
        {
            var tokens = new List<string>();
            var current = new global::System.Text.StringBuilder();
            bool quoted = false;
            foreach (char c in strCommandLine ?? "")
            {
                if (c == '"') { quoted = !quoted; continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (current.Length > 0) { tokens.Add(current.ToString()); current.Clear(); }
                    continue;
                }
                current.Append(c);
            }
            if (current.Length > 0) tokens.Add(current.ToString());
            if (tokens.Count == 0)
                return "";
            for (int i = 1; i < tokens.Count; i++)
            {
                string token = tokens[i].TrimStart('/');
                int colon = token.IndexOf(':');
                if (colon < 0) ctx.AddParameter(token, "");
                else ctx.AddParameter(token.Substring(0, colon), token.Substring(colon + 1));
            }
            return tokens[0];
        }
    }
}
