/*
 * A WPF user control that edits proxy settings and tests whether a fixed list of service URLs can
 * be reached through the chosen proxy. init binds each control to a stored setting, and fillURLs
 * builds the list of URLs to test. OnProof validates the input through isValid and
 * getErrorMessage, builds an IWebProxy, then sends one uncached GET per URL while a cancellable
 * progress dialog runs, and writes Connection and Message onto each URL item. save calls
 * saveFields, which stores every control and the password, resets the default proxy and raises
 * events. The port box handlers keep its text a number from 0 to 65535, or empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.Base.Internal;
using Quadato.ObsaDex.WPF.Controls;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.ObsaDex.WPF.Models;
using Quadato.SOA.Utils;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using Cache = System.Net.Cache;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Input = System.Windows.Input;
using IndexOutOfRangeException = System.IndexOutOfRangeException;
using EventManager = Quadato.DorvaLix.ApplicationFramework.EventManager;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Net;


namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// Interaction logic for ProxySettingsDialog.xaml
    /// </summary>
    public partial class WPFProxySettingsDialog: UserControl, IDialog
   {
      public string       Caption      { get { return Properties.Resources.SettingsDialogTitle; } }
      public bool         IsTabsheet   { get { return false; } }
      public int          UniqueBarID  { get { return 201; } }
      private Context     m_Context;
      /// <summary>
      /// Write-only. Because of the `as` cast, any value that is not a Context is stored as null.
      /// </summary>
      public object       Context      { set { m_Context          = value as Context;   } }
      private IDialogStateManager   m_dlgStateMgr      = null;
      /// <summary>
      /// reload calls setModified with no null check, so a manager must be assigned before reload
      /// runs. The password handler does check for null.
      /// </summary>
      public  IDialogStateManager   DialogStateManager { get { return m_dlgStateMgr;   } set { m_dlgStateMgr = value; } }

      private  IDialogComponent     m_IDialogComponent      = null;
      /// <summary>
      /// Must be assigned before init, because init passes this component into every setting model
      /// it creates.
      /// </summary>
      public   IDialogComponent     Component               { get { return m_IDialogComponent;       } set { m_IDialogComponent = value; } }
      #region fields
      /// <summary>
      /// The PasswordBox is not bound to a setting model, so its edits are tracked here.
      /// passwordBox_PasswordChanged sets the flag, and saveFields reads it and clears it.
      /// </summary>
      private bool                  m_bProxyPasswordChanged;
      private string                mErrorTitle         = Properties.Resources.Error;
      private string                mInfoTitle          = Properties.Resources.SettingsOK;
      /// <summary>
      /// Serves as the grid's ItemsSource. fillURLs clears and refills this same instance rather
      /// than replacing it.
      /// </summary>
      public  ObservableCollection<URL> m_lURLs         = new ObservableCollection<URL>();
      #endregion
      #region IDialog Members
      public WPFProxySettingsDialog()
      {
         InitializeComponent();
      }
      public void init()
      {
         // Each control is bound to its own USER setting path at index 0. SaveDlg and IsModified
         // in saveFields work through these models.
         rbProxyGroup.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.OPTION", 0, m_IDialogComponent));
         rbProxyKind.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.OPTIONSCRIPT", 0, m_IDialogComponent));
         tbProxyAddress.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.ADDRESS", 0, m_IDialogComponent));
         tbProxyScriptAddress.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.SCRIPTADDRESS", 0, m_IDialogComponent));
         tbPort.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.PORT", 0, m_IDialogComponent));
         tbDomain.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.DOMAIN", 0, m_IDialogComponent));
         tbUser.SetModel(new EnfTreeModelSetting("USER.QuariLio.EData.PROXY.USER", 0, m_IDialogComponent));
         // The password is copied from SettingsPaths instead of being bound. The handler is
         // attached only after this assignment, so loading the stored value does not mark the
         // dialog modified.
         tbProxyPassword.Password = SettingsPaths.ProxyPassword;
         tbProxyPassword.PasswordChanged += passwordBox_PasswordChanged;
          
          ((TextBox)tbProxyScriptAddress).GetBindingExpression(TextBox.TextProperty).ParentBinding.ValidationRules.Add(
              new ScriptValidationRule(ref rbWithScript));
          // getErrorMessage later reads the result of the script validation rule added just above
          // through the binding's HasError.
          fillURLs();
      }
      public void reload()
      {
         // Refilling without clearing the modified state afterwards would leave the dialog flagged
         // as changed after a reload.
         fillURLs();
         DialogStateManager.setModified(false);
      }
      /// <summary>
      /// Fills the tbURLs textbox with the data from Settings
      /// </summary>
      private void fillURLs()
      {
         // Clearing first stops repeated calls from init and reload from adding the entries twice.
         m_lURLs.Clear();

         Settings setting = new Settings();
         string   url       = "";
         // port is never changed, so every entry gets Port 0.
         int      port      = 0;
         // user and password stay empty for the first five entries. Only the masterdata entry
         // fills them from settings.
         string   user      = "";
         string   password  = "";

         url = setting.GetStringSetting("STATION.XUXLoggerLog.Target.URL", 0);
         m_lURLs.Add(new URL() {Name = Properties.Resources.UserExperience, Host = url, Port = 0, Connection = null, User = user, Password = password});
                  
         url = setting.GetStringSetting("USER.MF.MFDownLoadManager.URL", 0);
         m_lURLs.Add(new URL(){Name = Properties.Resources.DownloadManager, Host = url, Port = 0, Connection = null, User = user, Password = password});

          url = setting.GetStringSetting("USER.MF.MFEplanInWeb.StandardServer", 0);
         m_lURLs.Add(new URL() {Name = Properties.Resources.EplanIssue, Host = url, Port = 0, Connection = null, User = user, Password = password});
          
          url = setting.GetStringSetting("USER.MF.MFEplanInWeb.UploadServer", 0);
         m_lURLs.Add(new URL() {Name = Properties.Resources.EplanIssueData, Host = url, Port = 0, Connection = null, User = user, Password = password});

          url = setting.GetStringSetting("USER.SYSTEM.GUI.ONLINE_HELP_URL", 0);
         m_lURLs.Add(new URL() {Name = Properties.Resources.OnlineHelp, Host = url, Port = 0, Connection = null, User = user, Password = password});

          string eplanVersionShort = PathMap.SubstitutePath("$(EPLAN_VERSION_SHORT)");
          // The base URL from settings is joined with a fixed template path. For example, base B
          // and version V give "B/templates/V/IEC_bas001.zw9". PathMap.SubstitutePath resolves the
          // version placeholder.
          url                      = setting.GetStringSetting("USER.PartsImportExportEdzGui.EdzOnDemandDataURL", 0) + "/templates/" + eplanVersionShort + "/IEC_bas001.zw9";
          user                     = setting.GetStringSetting("USER.PartsImportExportEdzGui.EdzOnDemandUser", 0);
          password                 = setting.GetStringSetting("USER.PartsImportExportEdzGui.EdzOnDemandPassword", 0);
         m_lURLs.Add(new URL() {Name = Properties.Resources.EplanMasterdata, Host = url, Port = 0, Connection = null, User = user, Password = password});


          // This entry is added only when its setting exists, so the list holds nine or ten
          // entries.
          if (setting.ExistSetting("USER.Quadato@IxmeZo@EC.URL.CloudConfiguratorUI"))
          {
              url = setting.GetStringSetting("USER.Quadato@IxmeZo@EC.URL.CloudConfiguratorUI", 0);
              user = string.Empty;
              password = string.Empty;
              m_lURLs.Add(new URL() { Name = Properties.Resources.Cogineer, Host = url, Port = port, Connection = null, User = user, Password = password });
          }
          // Resetting here stops the masterdata credentials from carrying into the remaining
          // entries when the optional branch above was skipped.
          user = string.Empty;
          password = string.Empty;
          url = setting.GetStringSetting("STATION.QuariLio.CloudSolutionsViewer.StartUrl", 0);
          m_lURLs.Add(new URL() { Name = Properties.Resources.EPulse, Host = url, Port = port, Connection = null, User = user, Password = password });

          url = setting.GetStringSetting("USER.PublishProjectLog.ProjectViewerUrl", 0);
          m_lURLs.Add(new URL() { Name = Properties.Resources.EView, Host = url, Port = port, Connection = null, User = user, Password = password });

          url = setting.GetStringSetting("USER.QuariLio.EData.DataPortalEpulse", 0);
          m_lURLs.Add(new URL() { Name = Properties.Resources.EPulseDataPortal, Host = url, Port = port, Connection = null, User = user, Password = password });


          // Assigning the same collection again on each call keeps the grid pointing at m_lURLs.
          URLs.ItemsSource = m_lURLs;
      }
      /// <summary>
      /// Handles click on URLs button
      /// Proofs all necessary items in the config dialog
      /// 
      /// Saves, provides and tests new Connection-Settings
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void OnProof(object sender, RoutedEventArgs e)
      {
         // The outer finally clears this wait cursor on every exit, including the early returns
         // below.
         Mouse.OverrideCursor = Cursors.Wait;
         try
         {
            // isValid throws with the text from getErrorMessage. The message is shown and no URL
            // is tested.
            try
            {
               // check all dialog items
               isValid();
            }
            catch (Exception ex)
            {
               // ok, some entries are not valid...setup the messagebox
               EMessageBox.ShowError(null, ex.Message, mErrorTitle);
               return;
            }
            // clear the status strings
            foreach (URL url in URLs.Items)
            {
                // Statuses are cleared first so that results from an earlier run never remain.
                // This matters most when the user cancels, since untested items then stay blank.
                url.Connection = null;
                url.Message = "";
            }

            // get all connection-settings we have to test
            string    user      = tbUser.Text;
            string    password  = tbProxyPassword.Password;
            string    domain    = tbDomain.Text;
            // proxy stays null in script mode, where it is built per URL inside the loop. It also
            // stays null when "with proxy" is chosen with neither address nor script selected.
            IWebProxy proxy     = null;
            // An empty WebProxy has no address, so requests made with it go out directly.
            if (rbNoProxy.IsChecked == true)
            {
               // no proxy
               proxy   = new System.Net.WebProxy();
            }
            // proxy or system proxy
            else if ((rbWithProxy.IsChecked == true && rbWithAddress.IsChecked == true) || rbSystemProxy.IsChecked == true)
            {
               try
               {
                  string proxyAddress = tbProxyAddress.Text;
                  bool systemProxy = rbSystemProxy.IsChecked == true;
                  // With the system proxy the port is -1. Otherwise an empty or non-numeric port
                  // makes Int32.Parse throw, and the catch below shows the bad-proxy message.
                  int    port         = (systemProxy) ? -1 : Int32.Parse(tbPort.Text);  // create the IWebProxy object (is implicitly saved in settings)
                  // The two trailing empty strings fill the host and script arguments, which only
                  // script mode at the loop passes.
                  proxy = ProxyService.GetProxy(proxyAddress, port, user, domain, password, systemProxy, String.Empty, String.Empty);
               }
               catch (Exception)
               {
                  EMessageBox.ShowError(null, Properties.Resources.SettingsProxyBad, mErrorTitle);
                  return;
               }
            }
            // Message
            Progress p = new Progress("SimpleProgress");
            p.SetTitle(Properties.Resources.ConnectionTest);
            p.ShowImmediately();
            p.BeginPart(100.0, "");
            // One step per item. Each iteration steps once in its finally, so progress still
            // reaches the end when requests fail.
            p.SetNeededSteps(URLs.Items.Count);
            p.SetAllowCancel(true);
            // proof all URLs
            foreach (URL url in URLs.Items)
            {
               p.SetActionText(url.Name);    // set the current name into the progress dialog
               try
               {
                  if (rbWithProxy.IsChecked == true)
                  {
                     // is with proxyscript
                     if (rbWithScript.IsChecked == true)
                     {
                        // create the scriptfile based on the url
                        string script      = tbProxyScriptAddress.Text;
                        // In script mode a new proxy is built for each URL, with the target host
                        // passed in, so the proxy used can differ per destination.
                        proxy   = ProxyService.GetProxy(string.Empty, -1, user, domain, password, false, url.Host, script);
                     }
                  }
                  // create a WEB request
                  var request    = (HttpWebRequest)WebRequest.Create(url.Host);
                  // NoCacheNoStore makes every test a real round trip rather than a cached answer.
                  var cachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                  request.CachePolicy = cachePolicy;
            
                  //  Bug 172542: Nutzeranmeldung kann nicht über den Proxyserver aufgebaut werden
                  request.Proxy        = proxy ?? new System.Net.WebProxy();
                  // The timeout is in milliseconds: 10 seconds per URL. A timeout raises a
                  // WebException, which the general catch handles.
                  request.Timeout      = 10000;
            
                  // GetResponse throws a WebException for error statuses. A success status other
                  // than OK, such as 204, reaches the else branch and is reported as failed with
                  // its status description.
                  var response  = (HttpWebResponse)request.GetResponse();
                  if (response.StatusCode == HttpStatusCode.OK)
                  {
                      // For this one host an OK status is not enough. The content is downloaded
                      // again and must be non-empty to count as success.
                      if (url.Host == "https://update.vendor.example/content.xml")
                      {
                          url.Connection = DownloadXmlSucced(url.Host); 
                          url.Message    = url.Connection == true ? Properties.Resources.ConnectionSuccessful : Properties.Resources.CannotFindFileWithResults;
                      }
                      else
                      {
                          url.Connection = true;
                          url.Message = Properties.Resources.ConnectionSuccessful;
                      }
                  }
                  else
                  {
                      url.Connection = false;
                      url.Message = response.StatusDescription;
                  }
                  response.Close();
               }
               catch(WebException ex) when (((HttpWebResponse) ex.Response).StatusCode == (HttpStatusCode) 308)
               {
                   // The filter above treats status 308 as reachable. If ex.Response is null, as
                   // on a timeout, reading StatusCode throws inside the filter. C# treats an
                   // exception in a filter as false, so control passes to the general catch.
                   ex.Response.Close();
                   url.Connection = true;
                   url.Message = Properties.Resources.ConnectionSuccessful;
               }
               catch (Exception ex)
               {
                  (ex as WebException)?.Response?.Close();
                  // Any response on a WebException was closed just above to release the
                  // connection. The exception text becomes the item's message.
                  url.Connection = false;
                  url.Message    = ex.Message;
               }
               finally
               {
                  p.Step(1);  // set next step into the progress dialog
               }
               // Cancellation is checked only after the current request has finished. Tested items
               // keep their results, and the rest stay cleared.
               if (p.Canceled())  // cancel should leave all ok
               {
                  // finish this part
                  p.EndPart(true);
                  p.Dispose();
                  return;
               }
            }
            // finish
            p.EndPart(true);
            p.Dispose();
         }
         finally
         {
            Mouse.OverrideCursor = null;
         }
      }

      /// <summary>
      /// Get the accessed string in the content.xml.
      /// </summary>
      /// <param name="sourcePath"></param>
      /// <returns></returns>
      private string GetContentXmlFromServer(string sourcePath)
       {
           // Returns the downloaded text, or an empty string if the download throws.
           string retVal = string.Empty;

           // WebClient uses its default proxy, not the proxy chosen in the dialog.
           WebClient client = new WebClient();
         // This sets the process-wide SecurityProtocol to TLS 1.1 and 1.2, which affects every
         // later connection in the process, not just this client.
         ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
           // These headers, together with the cache policy below, ask intermediate caches and the
           // local cache not to serve stored content.
           client.Headers.Add("Cache-Control: no-cache, no-store, must-revalidate");
           client.Headers.Add("Pragma: no-cache");
           client.Headers.Add("Expires: 0");
           client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
           // Open a connection
           Uri target = new Uri(sourcePath);

           // Only the download is guarded. Building the Uri above can throw, and within OnProof
           // that exception lands in its general catch.
           try
           {
               retVal = client.DownloadString(target);
           }
           catch (Exception)
           {
               // Any failure becomes an empty string, which DownloadXmlSucced treats the same as
               // empty content.
               return string.Empty;
           }
           return retVal;
       }
      /// <summary>
      /// If it is possible to download this resource, so return true else false.
      /// The resource must not be empty.
      /// </summary>
      /// <param name="sourcePath"></param>
      /// <returns></returns>
      private bool DownloadXmlSucced(string sourcePath)
       {
           // Returns false when the download failed and also when the server returned empty
           // content.
           return !string.IsNullOrEmpty(GetContentXmlFromServer(sourcePath));
       }

      void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
      {
         if (DialogStateManager != null)
            DialogStateManager.setModified();
         // This flag is what makes saveFields report a change, because the password has no model
         // with IsModified.
         m_bProxyPasswordChanged = true;
      }

      /// <summary>
      /// Returns true when there is an error, which is the inverse of the local ret. Input is
      /// checked only when "with proxy" is selected, so no-proxy and system-proxy always pass.
      /// </summary>
      bool getErrorMessage(ref string errormsg)
      {
         errormsg  = "";
         bool ret  = true;
         // proxy
         if (rbWithProxy.IsChecked == true)
         {
            // proxy script
            if (rbWithScript.IsChecked == true)
            {
               var be = ((TextBox)tbProxyScriptAddress).GetBindingExpression(TextBox.TextProperty);
               if (be != null)
               {
                  // UpdateSource pushes the text through the binding so that the script validation
                  // rule runs and HasError is current.
                  be.UpdateSource();
                  if (be.HasError)
                  {
                     if (errormsg.Length > 0)
                        errormsg = errormsg + "\n";  // line-feed
                     // If ErrorContent is not a string, the `as` yields null and the appended text
                     // is empty.
                     errormsg = errormsg + (be.ValidationError.ErrorContent as string);
                     ret      = false;   // new error
                  }
               }
            }
            // no script but normal proxy
            else if (rbWithAddress.IsChecked == true)
            {
               // check proxy address
               if (Uri.CheckHostName(tbProxyAddress.Text) == UriHostNameType.Unknown)
               {
                  // CheckHostName accepts only a bare host name or IP, so "host:8080" or any
                  // address with a scheme counts as Unknown. Empty or whitespace input gets the
                  // "empty" message instead of "bad".
                  errormsg      = String.IsNullOrWhiteSpace(tbProxyAddress.Text) ? Properties.Resources.SettingsProxyAddressEmpty : Properties.Resources.SettingsProxyAddressBad;
                  ret           = false;   // new error
               }
               else if (String.IsNullOrWhiteSpace(tbPort.Text))
               {
                  // empty port
                  errormsg      = Properties.Resources.SettingsProxyPortEmpty;
                  // Checked before IsPortAllowed because IsPortAllowed accepts empty text.
                  ret           = false;
               }
               else if (!IsPortAllowed(tbPort.Text))
               {
                  // wrong port
                  errormsg      = Properties.Resources.SettingsProxyPortBad;
                  ret           = false;
               }
            }
         }
         return !ret;
      }

      /// <summary>
      /// Never returns false. An invalid state always comes out as an exception carrying the
      /// message.
      /// </summary>
      public bool isValid()
      {
         string errormsg = "";
         if (getErrorMessage(ref errormsg))
            throw new Exception(errormsg);
         return true;
      }
      public void save()
      {
         bool bChanged;
         // saveFields always returns true, so only bChanged decides what happens below.
         saveFields(this, out bChanged);
         if (bChanged == true)
         { 
            // Runs only when at least one field or the password changed. The user is informed, the
            // login data is refreshed, and onDataportalLinkChanged is sent.
            EMessageBox.ShowInformation(null, Properties.Resources.SettingsProxyChanged, mInfoTitle);
            PortalLogin.changedLoginData();
            var eventManager = new EventManager();
            IEventParameter eventParam = new EventParameterString();
            eventManager.Send("onDataportalLinkChanged", eventParam);
         }
      }
      private bool saveFields(Object sender, out bool bChanged)
      {
         // For each control IsModified is read before SaveDlg, so the state checked is the one
         // from before that control is saved. Once a change is found the check is skipped, but
         // SaveDlg still runs for every control.
         bChanged  = false;
         bool bRet = true;
         try
         {
            Settings set = new Settings();
            //  proxy address
            if (bChanged == false)
               bChanged = tbProxyAddress.IsModified();
            tbProxyAddress.SaveDlg();
            //  proxy script
            if (bChanged == false)
               bChanged = tbProxyScriptAddress.IsModified();
            tbProxyScriptAddress.SaveDlg();
            //  port
            if (bChanged == false)
               bChanged = tbPort.IsModified();
            tbPort.SaveDlg();
            //  domain
            if (bChanged == false)
               bChanged = tbDomain.IsModified();
            tbDomain.SaveDlg();
            //  username
            if (bChanged == false)
               bChanged = tbUser.IsModified();
            tbUser.SaveDlg();
            //  proxy option
            if (bChanged == false)
               bChanged = rbProxyGroup.IsModified();
            rbProxyGroup.SaveDlg();
            //  proxy or script
            if (bChanged == false)
               bChanged = rbProxyKind.IsModified();
            rbProxyKind.SaveDlg();
            // The password is written back on every save, whether it changed or not.
            SettingsPaths.ProxyPassword   = tbProxyPassword.Password;
            if (bChanged == false)
               bChanged = m_bProxyPasswordChanged;
            m_bProxyPasswordChanged = false;   // reset flag
            try
            {
               // A failure here is reported, but the save continues and the event below is still
               // sent.
               ProxyService.SetDefaultProxy();
            }
            catch (Exception)
            {
               EMessageBox.ShowError(null, Properties.Resources.SettingsProxyBad, mErrorTitle);
            }
            
            // The EventManager sends events to subscribers, calls the subscribers according to the metadata entries for the events.
            new EventManager().Send("ProxySettingsChanged", new EventParameterString());
         }
         catch (Exception ex)
         {
            // Any exception from the steps above is shown. bChanged keeps whatever was detected
            // before the failure.
            EMessageBox.ShowError(null, ex.Message, mErrorTitle);
         }
         return bRet;
      }

      public string Error { get { return null; } }
      #endregion

      private void ContextMenuPaste(object sender, RoutedEventArgs e)
      {
         // Pastes only when the menu was opened on a PasswordBox. Any other target does nothing.
         if (sender is MenuItem mItem)
            if (mItem.Parent is ContextMenu menu)
               if (menu.PlacementTarget is PasswordBox passwordBox)
                  passwordBox.Paste();
      }
      /// <summary>
      /// Holds the last port text that passed IsPortAllowed, so an invalid edit can be reverted to
      /// it.
      /// </summary>
      private string m_strLastPort = String.Empty;
      private void TbPort_OnTextChanged(object sender, TextChangedEventArgs e)
      {
         var mPortTb = sender as TextBox;
         if (mPortTb == null)
            return;
         if (!IsPortAllowed(mPortTb.Text))
         {
            // For example, typing a digit that turns "6553" into "65536" restores "6553". Setting
            // Text raises this handler again, this time with valid text.
            mPortTb.Text       = m_strLastPort;
            // The caret moves to the end, since assigning Text would otherwise leave it at the
            // start.
            mPortTb.CaretIndex = mPortTb.Text.Length;
         }
         m_strLastPort = mPortTb.Text;
      }
      private bool IsPortAllowed(String text)
      {
         // Empty text is allowed so the user can clear the box while typing. getErrorMessage
         // rejects an empty port separately.
         if (String.IsNullOrWhiteSpace(text))
            return true;
         int temp = 0;
         if (!Int32.TryParse(text, out temp))
            return false;
         // Only 0 to 65535 is accepted. "65536" and "-1" both parse but are rejected here.
         if (temp < 0 || temp > 65535)
            return false;
         return true;
      }

      private bool IsNumber(String text)
      {
         // This runs on each piece of typed text, so a "-" or "+" on its own fails to parse and is
         // blocked before it reaches the box.
         if (String.IsNullOrWhiteSpace(text))
            return false;
         int temp = 0;
         return Int32.TryParse(text, out temp);
      }
      private void TbPort_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
      {
         if (!IsNumber(e.Text))
            e.Handled = true;
      }

      private void TbPort_OnPreviewKeyDown(object sender, KeyEventArgs e)
      {
         // A space does not raise PreviewTextInput in a WPF TextBox, so it has to be blocked here
         // instead.
         if (e.Key == Key.Space)
            e.Handled = true;
      }

      private void OnClearBrowserCache(object sender, RoutedEventArgs e)
      {
         Decider d = new Decider();
          // Only an explicit OK continues. Cancel, the default answer, returns without setting the
          // flag.
          if (d.Decide(EnumDecisionType.eOkCancelDecision,
                    Properties.Resources.SettingsClearBrowserCacheDeciderText,
                    Properties.Resources.SettingsClearBrowserCacheDeciderTitle,
                    EnumDecisionReturn.eCANCEL, EnumDecisionReturn.eOK) !=
                EnumDecisionReturn.eOK)
          {
              return;
          }
          SetClearBrowserCacheFlag();
      }

      /// <summary>
      /// Creates the boolean setting when it does not exist, then sets it to true. Nothing here
      /// clears it again.
      /// </summary>
      private void SetClearBrowserCacheFlag()
      {
          var varName = "USER.QuariLio.EData.InternetOptions.ClearBrowserCache";
          var settings = new Settings();
          if (!settings.ExistSetting(varName))
          {
              settings.AddBoolSetting(varName, new[]{true}, ISettings.CreationFlag.Insert);
          }

          settings.SetBoolSetting(varName, true, 0);
      }
   }
}
