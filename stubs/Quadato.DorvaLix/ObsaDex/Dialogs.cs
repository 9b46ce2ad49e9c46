// Host stand-in: the host's WPF dialog framework (not the real platform). Factories record each dialog and dialog
// bar under its name; DialogManager opens a registered dialog by name. The stand-in has no screen and no user: a
// modal dialog is created, handed its context, state manager and component, initialised, and then closed with OK
// (validated, saved) unless it closed itself during init.
using System;
using System.Collections.Generic;
using System.Reflection;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.DialogBars;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;

namespace Quadato.ObsaDex.WPF.DialogBars
{
    /// <summary>A dialog or bar as registered: a type to create, or one instance.</summary>
    public class DialogRegistration
    {
        public string Name;
        public Type Type;
        public object Instance;
    }

    public static class DialogRegistry
    {
        private static readonly Dictionary<string, DialogRegistration> s_dialogs = new Dictionary<string, DialogRegistration>(StringComparer.OrdinalIgnoreCase);

        public static void Register(DialogRegistration registration)
        {
            lock (s_dialogs)
                s_dialogs[registration.Name] = registration;
        }

        public static DialogRegistration Find(string strName)
        {
            lock (s_dialogs)
            {
                DialogRegistration registration;
                return s_dialogs.TryGetValue(strName ?? "", out registration) ? registration : null;
            }
        }
    }
}

namespace Quadato.ObsaDex.WPF
{
    [Flags]
    public enum DialogDockingOptions
    {
        ALLOWED_LEFT = 1, ALLOWED_TOP = 2, ALLOWED_RIGHT = 4, ALLOWED_BOTTOM = 8,
        Dockable_Left = 1, Dockable_Top = 2, Dockable_Right = 4, Dockable_Bottom = 8,
        DockingAllowAll = 15, DefaultDockingOptions = 15
    }

    /// <summary>Registers a dockable dialog bar under its name.</summary>
    public partial class DialogBarFactory
    {
        public DialogBarFactory(string strName, Type type) : this(strName, type, DialogDockingOptions.DefaultDockingOptions, 0) { }
        public DialogBarFactory(string strName, Type type, int nHelpId) : this(strName, type, DialogDockingOptions.DefaultDockingOptions, nHelpId) { }
        public DialogBarFactory(string strName, Type type, DialogDockingOptions options) : this(strName, type, options, 0) { }

        public DialogBarFactory(string strName, Type type, DialogDockingOptions options, int nHelpId)
        {
            DialogRegistry.Register(new DialogRegistration { Name = strName, Type = type });
        }
    }

    /// <summary>Registers a dialog under its name, as a type or as one instance.</summary>
    public partial class DialogFactory
    {
        public DialogFactory(string strName, Type type) : this(strName, type, 0) { }

        public DialogFactory(string strName, Type type, int nHelpId)
        {
            DialogRegistry.Register(new DialogRegistration { Name = strName, Type = type });
        }

        public DialogFactory(string strName, object instance)
        {
            DialogRegistry.Register(new DialogRegistration { Name = strName, Type = instance.GetType(), Instance = instance });
        }
    }

    /// <summary>The host's side of an open dialog; models reach the dialog through it.</summary>
    public partial class DialogComponent : IDialogComponent
    {
        internal bool m_bF5Running;

        public DialogComponent(object dialog)
        {
            Dialog = dialog;
        }

        public object Dialog { get; private set; }

        public bool IsF5Running()
        {
            return m_bF5Running;
        }
    }

    /// <summary>Validation, reload and save of an open dialog: its controls' events, then the dialog's own methods.</summary>
    public partial class DialogStateManager : IDialogStateManager
    {
        private readonly DialogComponent m_component;

        public DialogStateManager(DialogComponent component)
        {
            m_component = component;
        }

        public event IsValidDlgEvent IsValidDlg;
        public event ReloadDlgEvent ReloadDlg;
        public event SaveDlgEvent SaveDlg;

        public bool Modified { get; private set; }
        /// <summary>0 while open, 1 closed with OK, 2 cancelled.</summary>
        public int Result { get; internal set; }

        public void onChangeWPFControl(string strName, string strValue)
        {
        }

        public void setModified()
        {
            setModified(true);
        }

        public void setModified(bool bModified)
        {
            Modified = bModified;
        }

        public bool IsValid()
        {
            bool bValid = true;
            if (IsValidDlg != null)
                foreach (IsValidDlgEvent handler in IsValidDlg.GetInvocationList())
                    handler(ref bValid);
            return bValid && !false.Equals(DialogManager.Call(m_component.Dialog, "isValid"));
        }

        public void Reload()
        {
            m_component.m_bF5Running = true;
            try
            {
                ReloadDlg?.Invoke();
                DialogManager.Call(m_component.Dialog, "reload");
            }
            finally
            {
                m_component.m_bF5Running = false;
            }
        }

        public void Save()
        {
            SaveDlg?.Invoke();
            DialogManager.Call(m_component.Dialog, "save");
            Modified = false;
        }

        /// <summary>The OK button: closes the dialog with result 1 when it is valid, after saving it.</summary>
        public void OK()
        {
            if (Result != 0)
                return;
            try
            {
                if (!IsValid())
                    return;
            }
            catch (Exception e)
            {
                new BaseException(e.Message, MessageLevel.Warning).FixMessage();
                return;
            }
            Save();
            Result = 1;
        }
    }

    public partial class DialogManager
    {
        private DialogStateManager m_openState;

        /// <summary>Opens the dialog registered under the name; returns 1 for OK, 2 for cancel.</summary>
        public int StartDialogModal(string strName)
        {
            return StartDialogModal(strName, new Context());
        }

        /// <summary>Opens the dialog named by the parameter "DialogName", handing it the other parameters and the caller's block and taking back its own.</summary>
        public bool DoModal(ActionCallingContext ctx)
        {
            string strName = "";
            ctx.GetParameter("DialogName", ref strName);
            var context = new Context();
            context.SetContextParameter(ctx.GetContextParameter());
            foreach (string name in ctx.GetParameters())
            {
                string value = "";
                ctx.GetParameter(name, ref value);
                context.AddParameter(name, value);
            }
            bool bOk = StartDialogModal(strName, context) == 1;
            foreach (string name in context.GetParameters())   // the dialog's context is shared with the caller's
            {
                string value = "";
                context.GetParameter(name, ref value);
                ctx.AddParameter(name, value);
            }
            return bOk;
        }

        private int StartDialogModal(string strName, Context context)
        {
            DialogRegistration registration = DialogRegistry.Find(strName);
            if (registration == null)
                throw new BaseException("Dialog not registered: " + strName, MessageLevel.Error);
            object dialog = registration.Instance ?? Activator.CreateInstance(registration.Type);
            var component = new DialogComponent(dialog);
            var state = new DialogStateManager(component);
            string dialogName = null;
            if (!context.GetParameter("DialogName", ref dialogName))
                context.AddParameter("DialogName", strName);
            Set(dialog, "Context", context);
            Set(dialog, "DialogStateManager", state);
            Set(dialog, "Component", component);
            m_openState = state;
            try
            {
                Call(dialog, "init");
                state.OK();
                if (state.Result == 0)
                    state.Result = 2;
                return state.Result;
            }
            finally
            {
                m_openState = null;
            }
        }

        /// <summary>Closes the dialog this manager has open, as cancelled.</summary>
        public void CloseDialog()
        {
            if (m_openState != null && m_openState.Result == 0)
                m_openState.Result = 2;
        }

        private static void Set(object target, string strProperty, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(strProperty);
            if (property != null && property.CanWrite && property.PropertyType.IsInstanceOfType(value))
                property.SetValue(target, value, null);
        }

        internal static object Call(object target, string strMethod)
        {
            MethodInfo method = target.GetType().GetMethod(strMethod, Type.EmptyTypes);
            return method != null ? method.Invoke(target, null) : null;
        }
    }

    /// <summary>Tells registered controls when the host switches between light and dark theme.</summary>
    public static partial class ThemeChangeProvider
    {
        private static readonly List<IThemeChangeObserver> s_observers = new List<IThemeChangeObserver>();
        private static bool s_bDark;

        public static bool isApplicationInDarkTheme()
        {
            return s_bDark;
        }

        public static void Register(IThemeChangeObserver observer)
        {
            lock (s_observers)
                s_observers.Add(observer);
        }

        public static void Unregister(IThemeChangeObserver observer)
        {
            lock (s_observers)
                s_observers.Remove(observer);
        }
    }
}

namespace Quadato.ObsaDex.WPF.DB
{
    /// <summary>The selection sets of the host's open editors, by name ("ActiveGED": the graphical editor).</summary>
    public partial class DialogManagerDB
    {
        private static readonly Dictionary<string, object> s_selectionSets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetSelectionSet(string strName)
        {
            lock (s_selectionSets)
            {
                object set;
                return s_selectionSets.TryGetValue(strName ?? "", out set) ? set : null;
            }
        }

        /// <summary>The host's side: an editor opening (set) or closing (null).</summary>
        public static void SetSelectionSet(string strName, object set)
        {
            lock (s_selectionSets)
            {
                if (set == null) s_selectionSets.Remove(strName);
                else s_selectionSets[strName] = set;
            }
        }
    }
}
