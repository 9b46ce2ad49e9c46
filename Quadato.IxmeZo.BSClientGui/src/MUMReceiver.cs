/*
 * Receives multiuser monitor messages and turns them into working-project entries in
 * ClientReceiver's dialog data. init registers the receiver with the monitor singleton only when
 * the licence option locks, the server is not shut down, and the settings enable a server with
 * both a name and a port. m_bActive records that registration, so that a re-init or finalization
 * unregisters it. receive moves each message onto the dispatcher of the constructing thread.
 * There, login records are cached per process and host, and later messages borrow the cached
 * contact details.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.ObsaDex.WPF.DialogBars;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.MiveVio.MultiuserMonitorClient;
using Quadato.MiveVio.EMultiuserMonitor;
using Quadato.DorvaLix.DataModel.Electrical.Function;
using Quadato.DorvaLix.ApplicationFramework;

namespace Quadato.IxmeZo.BSClientGui
{
  public class MUMReceiver :  IMultiuserMonitorReceive
  {
    public delegate void receiveDelegate( QuadatoSystemInfo info );
    private Dispatcher m_MainThreadDispatcher;
    private string m_strServerName = "";
    
    /// <summary>
    /// Cached login records, identified by ProcessId plus HostName; the list is created on the
    /// first login.
    /// </summary>
    List<QuadatoSystemInfoAccess> m_listReceivedAllData;

    bool m_bActive; 

    public MUMReceiver()
    {
      // receive posts to this dispatcher, so internal_receive always runs on the thread that
      // constructed the receiver.
      m_MainThreadDispatcher = Dispatcher.CurrentDispatcher;
    }
    
    ~MUMReceiver()
    {
      if( m_bActive )
      {
        MultiuserMonitorReceiveSingleton.getInstance().unregisterReceiver( this );
      }
    }

    public void init()
    {
      // Unregistering before re-checking stops repeated init calls from registering the same
      // receiver twice. It also leaves the receiver inactive when any condition below fails.
      if( m_bActive == true )
      {
        MultiuserMonitorReceiveSingleton.getInstance().unregisterReceiver( this );
      }
      m_bActive = false;


      Quadato.DorvaLix.ApplicationFramework.License eplLicence = new Quadato.DorvaLix.ApplicationFramework.License();
      bool bLicenseOk = eplLicence.LockOption((Quadato.DorvaLix.ApplicationFramework.LicenseOptions)568);

      bool bClientActive = MultiuserMonitorReceiveSingleton.getInstance().getServerIsShutDown() ? false : true;

      if( bLicenseOk == true && bClientActive == true )
      {
        Settings s = new Settings();

        if( s.GetBoolSetting("USER.Quadato@IxmeZo@MultiuserMonitor.Server.Active", 0) == true )
        {
          // read servername
          string strservername =  s.GetStringSetting("USER.Quadato@IxmeZo@MultiuserMonitor.Server.Name", 0);
          if( strservername != string.Empty )
          {
            // read serverport
            string strserverport = s.GetStringSetting("USER.Quadato@IxmeZo@MultiuserMonitor.Server.Port", 0);
            if( strserverport != string.Empty )
            {            
              // get computername for sender history
              m_strServerName = s.GetStringSetting("USER.Quadato@BSClientLog.Servername", 0);

              MultiuserMonitorReceiveSingleton.getInstance().registerReceiver( this, strservername, strserverport );
              m_bActive = true;
            }
          }
        }
      }
    }

    public bool ProgressActive()
    {
      return m_bActive;
    }

    public void setServerShutDown() {}
    
    public void receive( QuadatoSystemInfo info )
    {
      if ( m_MainThreadDispatcher.CheckAccess() )
      {        
        internal_receive(info);
        return;
      }
      // Calls from other threads are queued asynchronously at Send priority and return before the
      // message is processed.
      m_MainThreadDispatcher.BeginInvoke(DispatcherPriority.Send, new receiveDelegate(internal_receive), info);
    }

    public void internal_receive( QuadatoSystemInfo info)
    {
      QuadatoSystemInfoAccess UserData = new QuadatoSystemInfoAccess();
      UserData.ConvertFrom( info );
       
      // Logout messages are dropped without changing the cached records.
      if( UserData.OperationType == InfoType.Logout )
      { 
        return;
      }
      if( UserData.OperationType == InfoType.Login )
      {
        setUserData(UserData);
      }

      // For a login this returns the message itself. Otherwise it returns the cached login with
      // the same process and host, whose contact fields then replace the incoming ones.
      QuadatoSystemInfoAccess foundData = findUserData(UserData);
      if (foundData != null)
      {
        UserData.Email = foundData.Email;
        UserData.Computer = foundData.Computer;
        UserData.Name = foundData.Name;
        UserData.Phone = foundData.Phone;
      }

      // Only messages that carry working-project info reach the dialog data.
      CollectedWorkingProjectInfo worker = UserData.WorkingProjectInfo;
      if (worker != null)
      {
        ClientReceiver.Instance.DialogData.SetWorking(worker, UserData);
      }
    }

    void setUserData(QuadatoSystemInfoAccess userData)
    {
      if(m_listReceivedAllData == null)
      {
        m_listReceivedAllData = new List<QuadatoSystemInfoAccess>();
        m_listReceivedAllData.Add(userData);
        return;
      }

      bool bFound = false;
      foreach (QuadatoSystemInfoAccess UserData in m_listReceivedAllData)
      {
        // Every matching record is updated in place; a process and host pair not yet cached is
        // appended.
        if (UserData.ProcessId == userData.ProcessId && UserData.HostName == userData.HostName)
        {
          bFound = true;
          UserData.CopyFrom(userData);
        }
      }

      if (!bFound)
      {
        m_listReceivedAllData.Add(userData);
      }

    }

    QuadatoSystemInfoAccess findUserData(QuadatoSystemInfoAccess info)
    {
      if (info.OperationType == InfoType.Login)
      {
        return info;
      }
      if(m_listReceivedAllData == null)
      {
        return null;
      }
      // Returns the first cached record matching process and host, or null when nothing has been
      // cached yet.
      foreach (QuadatoSystemInfoAccess UserData in m_listReceivedAllData)
      {
        if (UserData.ProcessId == info.ProcessId && UserData.HostName == info.HostName)
        {
          return UserData;
        }
      }
      return null;
    }
  }
}
