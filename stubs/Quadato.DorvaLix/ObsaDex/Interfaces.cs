// Host stand-in: the interfaces of the host's WPF dialog framework that dialogs, bars and setting controls
// implement or call (not the real platform).
using System;

namespace Quadato.ObsaDex.Common
{
    public interface IMainThreadDispatcher
    {
        void Invoke(Action action);
    }
}

namespace Quadato.ObsaDex.Tools
{
    /// <summary>The host's tool class; add-ins only name it.</summary>
    public static partial class Utils
    {
    }
}

namespace Quadato.ObsaDex.WPF.Interfaces
{
    /// <summary>A setting edited by a control: loaded, bound through "Value", saved.</summary>
    public interface IEnfModel
    {
        string Value { get; set; }
        string Default { get; }
        object GetUserControl();
        void Load();
        void Reload();
        void Save();
        bool CanSet();
        bool CanGetDefault();
        bool CanStartEdit();
        bool IsModified();
        bool IsMultilanguage();
        bool Translate();
        bool DeleteTranslations();
        bool StartEditMultilanguageDialog();
        bool InsertPathVariable(int iStart, int iEnd, out int iCursor);
    }

    /// <summary>Persisted element states of a dialog (what a bar hands the host).</summary>
    public interface IElementStateCollection
    {
    }

    public interface IElementStateAccess
    {
        IElementStateCollection ElementStateCollection { get; }
    }
}

namespace Quadato.ObsaDex.WPF.Interfaces.DialogServices
{
    public delegate void IsValidDlgEvent(ref bool isValid);
    public delegate void ReloadDlgEvent();
    public delegate void SaveDlgEvent();

    /// <summary>A dialog or dialog bar the host shows.</summary>
    public interface IDialog
    {
        string Caption { get; }
        bool IsTabsheet { get; }
    }

    public interface IDialogBase : IDialog
    {
    }

    public interface IDialogBar : IDialog
    {
    }

    public interface IDialogClose
    {
        void close();
    }

    public interface ICallingContext
    {
        object Context { set; }
    }

    /// <summary>The dialog's state: validation, reload and save go to the controls through its events.</summary>
    public interface IDialogStateManager
    {
        event IsValidDlgEvent IsValidDlg;
        event ReloadDlgEvent ReloadDlg;
        event SaveDlgEvent SaveDlg;
        void onChangeWPFControl(string strName, string strValue);
        void setModified();
        void setModified(bool bModified);
        void OK();
    }

    public interface IDialogState
    {
        IDialogStateManager DialogStateManager { get; }
    }

    /// <summary>The host's side of an open dialog.</summary>
    public interface IDialogComponent
    {
        bool IsF5Running();
    }

    public interface IDialogComponentAccess
    {
        IDialogComponent Component { get; set; }
    }

    public interface IDialogColorSchemeChange
    {
        void ChangeScheme(bool bDark);
    }

    public interface IControlWithOwnTabHandling
    {
    }

    public interface IThemeChangeObserver
    {
        void OnThemeChanged();
    }

    /// <summary>The host's special-character picker; the stand-in has no user to pick one.</summary>
    public partial class SpecialCharacterDialogProxy
    {
        public bool showDialog(ref string strCharacter)
        {
            return false;
        }
    }
}
