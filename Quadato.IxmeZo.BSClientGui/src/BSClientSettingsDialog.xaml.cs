/*
 * Settings page for the batch-server client. It lets the user pick a server host and queue, switch
 * the client on or off, and set popup and auto-remove options, with each control bound to a user
 * setting. init fills the host list from the servers known to BSClient, binds the controls and
 * subscribes to the settings-import event; close must be called to unsubscribe. Selecting a host
 * refills the queue list from the same server dictionary. save, the button handler and the import
 * handler all end in setClientState, which compares host and queue with the last applied values
 * and resets or reinitialises the client accordingly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Models;
using Quadato.BatchServer.Client;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.BSClientGui
{
  /// <summary>
  /// Interaction logic for BSClientSettingsDialog.xaml
  /// </summary>
  public partial class BSClientSettingsDialog : UserControl, IDialog
  {
    private Context m_Context = null;

    #region ConstructorsAndDestructors
    /// <summary>
    /// Standard Constructor
    /// </summary>
    public BSClientSettingsDialog()
    {
      InitializeComponent();
    }
    #endregion
    #region AccessProperties
    public string Caption
    {
      get { return Quadato.IxmeZo.BSClientGui.Properties.Resources.SettingsDialogTitle; }
    }

    public bool IsTabsheet
    {
      get { return false; }
    }

    public object Context
    {
      // Any value that is not a Context leaves the field null.
      set { m_Context = value as Context; }
    }
 

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      save();

      bool berstedServerInitActive = cbActive.IsChecked.GetValueOrDefault();
      // save has already applied the state, so this call finds host and queue unchanged and does
      // not reset the client again.
      setClientState(berstedServerInitActive, false);

      // Systemcheck
      if (berstedServerInitActive == true)
      {
        // The MSDTC service check runs only when the client is switched on.
        CheckLocalSystem();
      }
    }
    #endregion

    #region Members

    /// <summary>
    /// Host and queue last handed to the client; setClientState compares the current control texts
    /// against these to detect a change.
    /// </summary>
    private string m_strLastcomputer = "";
    private string m_strLastQueue = "";

    private IDialogStateManager m_dlgStateMgr = null;
    private IDialogComponent m_IDialogComponent;

    /// <summary>
    /// Maps each known server host to its queue names. It is filled by updateServerNameList and
    /// read by updateNameList when a host is selected.
    /// </summary>
    private Dictionary<string, List<string>> m_dictQuadatoBatchServersDic = new Dictionary<string, List<string>>();
    private ObservableCollection<string> m_listHosts = new ObservableCollection<string>();
    private ObservableCollection<string> m_listQueues = new ObservableCollection<string>();
    #endregion


    #region IDialog Members
    public IDialogStateManager DialogStateManager
    {
      get { return m_dlgStateMgr; }
      set { m_dlgStateMgr = value; }
    }

    public IDialogComponent Component
    {
      get { return m_IDialogComponent; }
      set { m_IDialogComponent = value; }
    }

    public void init()
    {
      // Fresh collections are created before the ItemsSource bindings below, so each init starts
      // from empty lists.
      m_listQueues = new ObservableCollection<string>();
      m_listHosts = new ObservableCollection<string>();

      updateServerNameList();
      tbName.ItemsSource = m_listHosts;
      cbQueue.ItemsSource = m_listQueues;


      tbName.SetModel(new EnfTreeModelSetting("USER.Quadato@BSClientLog.Servername", 0, m_IDialogComponent));
      cbQueue.SetModel(new EnfTreeModelSetting("USER.Quadato@BSClientLog.Queuename", 0, m_IDialogComponent));
      cbActive.SetModel(new EnfTreeModelSetting("USER.AF.BatchActionManager.Active", 0, m_IDialogComponent));


      Settings eplSettings = new Settings();
      string confservername = eplSettings.GetStringSetting("USER.Quadato@BSClientLog.Servername", 0);
      // With no stored server name, the first known host is shown as a default.
      if (confservername.Length == 0 && m_listHosts.Count > 0)
      {
        confservername = m_listHosts[0];
        tbName.Text = confservername;
      }

      cbShowPopup.SetModel(new EnfTreeModelSetting("USER.Quadato@BSClientLog.ShowPopup", 0, m_IDialogComponent));
      cbRemoveMyProcessedJobs.SetModel(new EnfTreeModelSetting("USER.Quadato@BSClientLog.AutoRemoveProcessed", 0, m_IDialogComponent));


      // SERVER Status
      bool berstedServerInitActive = eplSettings.GetBoolSetting("USER.AF.BatchActionManager.Active", 0);
      // Passing bOnStartDialog as true only records the current host and queue as the last applied
      // values, so opening the dialog neither resets nor restarts the client.
      setClientState(berstedServerInitActive, true);

      // LocalSystemState
      ClientReceiver.Instance.DialogData.LocalSystemState = string.Empty;
      LocalSystemState.DataContext = ClientReceiver.Instance.DialogData;

      // The handler delegate is kept in a field so that close can detach the same instance.
      m_evHandlerSettingsImportAfter = new EventHandler("onSettingsImportAfter");
      m_evHandlerFunctionSettingsImportAfter = OnSettingsImportAfter;
      m_evHandlerSettingsImportAfter.QuadatoEvent += m_evHandlerFunctionSettingsImportAfter;
    }

    void updateServerNameList()
    {           
      ServerState.DataContext = ClientReceiver.Instance.DialogData;

      try
      {
        // On failure the message is shown in the server state field, and the list below is synced
        // from whatever the dictionary already holds.
        Quadato.BatchServer.Client.BSClient.Instance.GetKnownQuadatoBatchServers(ref m_dictQuadatoBatchServersDic);
      }
      catch(Exception e)
      {
        ServerState.Text = e.Message;
      }

      // The host list is updated in place rather than replaced, so the collection bound to tbName
      // stays the same object. Differing entries are overwritten, new ones appended and surplus
      // ones removed from the end; for example, hosts A,B,C and server keys A,D give A,D.
      int i = 0;
      foreach( KeyValuePair<string, List<string>> item in m_dictQuadatoBatchServersDic )
      {
        if (m_listHosts.Count <= i)
        {
          m_listHosts.Add(item.Key);
        }
        else if (item.Key != m_listHosts[i])
        {
          m_listHosts[i] = item.Key;
        }
        i++;
      }
      while( m_listHosts.Count > i)
      {
        m_listHosts.RemoveAt(i);
      }
    }

    /// <summary>
    /// Refills the queue list for the given host using the same in-place sync as the host list. The
    /// host must be a key of the server dictionary, since the Dictionary indexer throws otherwise.
    /// </summary>
    void updateNameList(string strmachineName)
    {
      int i = 0;
      foreach (string item in m_dictQuadatoBatchServersDic[strmachineName])
      {
        if (m_listQueues.Count <= i)
        {
          m_listQueues.Add(item);
        }
        else if (item != m_listQueues[i])
        {
          m_listQueues[i] = item;
        }
        i++;
      }
      while (m_listQueues.Count > i)
      {
        m_listQueues.RemoveAt(i);
      }
      // The first queue is preselected only outside an F5 run and outside a settings import, so
      // values being reloaded are not overwritten.
      if( m_listQueues.Count > 0 ) 
      {
        if( m_IDialogComponent == null || m_IDialogComponent.IsF5Running() == false )
        {
          if (m_bSettingsImportRunning == false)
          {
            cbQueue.Text = m_listQueues[0];
          }
        }
      }
    }

    private void setClientState(bool bActive, bool bOnStartDialog)
    {
      ClientReceiver.Instance.InitDialogSettings();

      // CHANGED ?
      bool bHostQueueChanged = false;
      // Example: a last host of "" and a current host of "srv1" counts as a change. Switching off
      // while a host is remembered also counts as a change, and the remembered values are then
      // cleared.
      if (bActive == true)
      {
        bHostQueueChanged  = tbName.Text != m_strLastcomputer;
        bHostQueueChanged |= cbQueue.Text != m_strLastQueue;
        m_strLastcomputer = tbName.Text;
        m_strLastQueue    = cbQueue.Text;
      }
      else
      {
        bHostQueueChanged  = m_strLastcomputer.Length > 0;
        bHostQueueChanged |= m_strLastQueue.Length > 0;
        m_strLastcomputer = "";
        m_strLastQueue    = "";
      }
      if( bOnStartDialog == false )
      {
        // A changed host or queue resets the concrete client before anything is reinitialised.
        if( bHostQueueChanged == true && BSConcreteClient.getInstance() != null )
        {
          BSConcreteClient.getInstance().resetinit();
        }

        bool bInit = false;
        if( bActive == true )
        {
          bInit = ClientReceiver.Instance.Init();
        }
        // When the client is off or Init returns false, only the dialog data is reinitialised,
        // told whether host or queue changed.
        if( bInit == false )
        {
          ClientReceiver.Instance.InitDialogData(bHostQueueChanged);   
        }
      }

    }

    private bool getErrorMessage( ref string errormsg )
    {
      errormsg = "";
      bool retValue = false;
      
      return retValue;
    }

    /// <summary>
    /// Throws with the text from getErrorMessage when it reports an error; otherwise the dialog
    /// counts as valid.
    /// </summary>
    public bool isValid()
    {            
      string errormsg="";
      if (getErrorMessage(ref errormsg) )
      {
        throw new Exception(errormsg);
      }
      return true;
    }

    public void reload()
    { 
    }


    public void save()
    {
      // alle Dialogkomponenten Speichern
      cbQueue.SaveDlg();
      tbName.SaveDlg();
      cbActive.SaveDlg();
      cbShowPopup.SaveDlg();
      cbRemoveMyProcessedJobs.SaveDlg();

      // After every control has persisted its value, the checkbox state is applied to the client.
      bool bActive = cbActive.IsChecked.GetValueOrDefault();
      setClientState(bActive, false);
    }

    private void CheckLocalSystem()
    {
      try
      {
        // A disabled MSDTC service is shown in the local state field and also raised as a message
        // at level 4. Any other start mode clears the field.
        if( IsWindowsServiceEnabled( "MSDTC" ) == false )
        {
          ClientReceiver.Instance.DialogData.LocalSystemState = Properties.Resources.ServiceMSDTCDisabled;
          new Quadato.DorvaLix.Base.BaseException(Quadato.IxmeZo.BSClientGui.Properties.Resources.ServiceMSDTCDisabledDetail, (MessageLevel)4).FixMessage();
        }
        else
        {
          ClientReceiver.Instance.DialogData.LocalSystemState = string.Empty;
        }
      }
      catch(Exception ex)
      {
        // Errors from the service query are reported as a message instead of propagating out of
        // the click handler.
        new Quadato.DorvaLix.Base.BaseException(ex.Message, (MessageLevel)0).FixMessage();
      }
    }

    private bool IsWindowsServiceEnabled(string serviceName)
    {
      if (string.IsNullOrWhiteSpace(serviceName)) return false;

      // Backslashes and single quotes are escaped for the WQL string literal, so for example a'b
      // becomes a\'b.
      string escapedServiceName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
      using (System.Management.ManagementObjectSearcher serviceSearcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name='" + escapedServiceName + "'"))
      using (System.Management.ManagementObjectCollection services = serviceSearcher.Get())
      {
        // Returns true as soon as any matching service has a start mode other than Disabled. A
        // blank name, or no matching service, gives false.
        foreach (System.Management.ManagementObject service in services)
        {
          if (service["StartMode"].ToString() != "Disabled")
            return true;
        }
      }

      return false;
    }


    EventHandler m_evHandlerSettingsImportAfter = null;
    EventHandlerFunction m_evHandlerFunctionSettingsImportAfter = null;

    bool m_bSettingsImportRunning = false;

    private void OnSettingsImportAfter(IEventParameter iEventParameter)
    {
      // While this flag is set, updateNameList keeps the imported queue text rather than selecting
      // the first queue.
      m_bSettingsImportRunning = true;
      tbName.ReloadDlg();
      cbQueue.ReloadDlg();
      cbActive.ReloadDlg();
      cbShowPopup.ReloadDlg();
      cbRemoveMyProcessedJobs.ReloadDlg();

      bool berstedServerInitActive = cbActive.IsChecked.GetValueOrDefault();   
      setClientState(berstedServerInitActive, false);

      m_bSettingsImportRunning = false;
    }

    public void close()
    {
      // Detaches the delegate instance that init attached. init must have run first, because the
      // handler object is created there.
      m_evHandlerSettingsImportAfter.QuadatoEvent -= m_evHandlerFunctionSettingsImportAfter;
    }


    #endregion

    private void tbName_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only the first added item is used, and it refills the queue list for that host.
      if( e.AddedItems.Count > 0 )
      {
        updateNameList(e.AddedItems[0] as string);
      }
    }
  }
}
