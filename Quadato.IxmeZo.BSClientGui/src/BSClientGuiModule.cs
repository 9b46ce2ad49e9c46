/*
 * Hooks a batch-server client into the host application's module lifecycle. OnInit subscribes to
 * the "onMainStart" event, and OnInitGui sets the resource culture and creates the dialog bar and
 * dialog factories; both paths then call initReceiver. Two flags record which of these has already
 * happened. ClientReceiver therefore starts only once both the GUI initialization and the
 * main-start event have occurred, whichever comes last, and only when the licence option locks and
 * quiet mode is inactive. OnExit clears the GUI flag and shuts the receiver down.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.CommonFeatures;
using Quadato.DorvaLix.DataModel.E3D;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel.Electrical;
using Quadato.DorvaLix.DataModel.Electrical.Function;
using Quadato.DorvaLix.System;
using Quadato.ObsaDex.WPF.DialogBars;
using Quadato.ObsaDex.WPF;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.BSClientGui
{
  public class BSClientGuiModule : IQuariLio
  {
    private EventHandler m_myOnMainStartEvent = null;
    private bool m_bInitGuiDone = false;
    private bool m_bMainStartDone = false;

    /// <summary>
    /// Register Module
    /// </summary>
    /// <param name="bLoadOnStart"></param>
    /// <returns></returns>
    public  bool OnRegister(ref bool bLoadOnStart)
    {     
      bLoadOnStart = false;
      return true;
    }    

    public bool OnUnregister()
    {
      return true;
    }

    public bool OnInit()
    {
      m_myOnMainStartEvent = new EventHandler();
      m_myOnMainStartEvent.SetEvent("onMainStart");
      m_myOnMainStartEvent.QuadatoEvent += new EventHandlerFunction(m_myOnMainStartEvent_QuadatoEvent);
      return true;
    }
    
    public bool OnInitGui()
    {
      m_bInitGuiDone = true;

      Languages languages = new Languages();
      // Underscores become hyphens to form a .NET culture name. For example, a GUI language of
      // "de_DE" yields the culture "de-DE" for the resource lookups.
      Properties.Resources.Culture = new System.Globalization.CultureInfo(languages.GuiLanguage.GetString().Replace("_","-"));

      DialogBarFactory fac = new DialogBarFactory("BSClientJobStatusDialogBar", typeof(BSClientJobStatusDialogBar), 841);
      DialogFactory dlg = new DialogFactory("BSClientSettingsDialog", typeof(BSClientSettingsDialog), 841);
      DialogFactory dla = new DialogFactory("BSClientJobDetails", typeof(BSClientJobDetails), 841);

      initReceiver();

      return true;
    }

    void m_myOnMainStartEvent_QuadatoEvent(IEventParameter iEventParameter)
    {
      m_bMainStartDone = true;
      initReceiver();
    }

    void initReceiver()
    {
      License eplLicence = new License();
      bool bLicenseOk = eplLicence.LockOption((LicenseOptions)841);

      EplApplication eplApp = new EplApplication();
      bool bQuietModeInactive = eplApp.QuietMode == EplApplication.QuietModes.Inactive;

      // Both flags are required because either OnInitGui or the main-start handler may run first.
      // The first caller finds the other flag false and does nothing; the second one starts the
      // receiver.
      if (bLicenseOk == true && bQuietModeInactive == true && m_bMainStartDone == true && m_bInitGuiDone)
      {
        ClientReceiver.Instance.Init();
      }
    }

    public bool OnExit()
    {
      // Clearing the flag stops a later main-start event from passing the check in initReceiver
      // after exit.
      m_bInitGuiDone = false;
      ClientReceiver.Instance.Exit();
      return true;
    }
  }
}
