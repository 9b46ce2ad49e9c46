/*
 * Dialog that asks for credentials for a host and records the outcome in a shared EplWebAuthData
 * object. OK, or Return in an edit box, sets DialogOk true; Cancel or Escape sets it false, and
 * both close the window. However the window closes, the typed user name and password are copied
 * into the data object, so callers read it after the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Interaction logic for EplWebAuthWindow.xaml
    /// </summary>
    public partial class EplWebAuthWindow : Window
    {
        #region Variables

        private EplWebAuthData m_authData;

        #endregion

        #region Constructor

        public EplWebAuthWindow(EplWebAuthData authData)
        {
            InitializeComponent();
            m_authData = authData;
            // GetInfoText reads m_authData without a null check, so the constructor needs non-null
            // data even though the button and close handlers tolerate null.
            tbInfo.Text = GetInfoText();
        }

        #endregion

        #region Methods

        private void OnCancel()
        {
            if (m_authData != null)
            {
                m_authData.DialogOk = false;
            }

            Close();
        }


        private void OnOk()
        {
            if (m_authData != null)
            {
                m_authData.DialogOk = true;
            }

            Close();
        }

        #endregion

        #region Control Events


        private void EditBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OnOk();
            }

        }


        void EplWebAuthWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                OnCancel();
            }
        }

        void EplWebAuthWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            tbUserName.Focus();
        }


        /// <summary>
        /// Runs on every close, including the title-bar close button, which leaves DialogOk
        /// unchanged.
        /// </summary>
        void EplWebAuthWindow_OnClosed(object sender, EventArgs e)
        {
            if (m_authData == null)
            {
                return;
            }
            m_authData.UserName = tbUserName.Text;
            m_authData.Password = tbPassword.Password;

        }


        void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }


        void BtnOK_OnClick(object sender, RoutedEventArgs e)
        {
            OnOk();
        }


        /// <summary>
        /// Get the Info Text
        /// </summary>
        /// <returns></returns>
        private string GetInfoText()
        {
            string sOut = string.Format(WebControlHelper.Resources.AuthenticationInfo, GetHostName());
            // The realm line is appended, on its own line, only when a realm is present.
            sOut += string.IsNullOrWhiteSpace(m_authData.Realm) ? string.Empty : string.Format("\n" + WebControlHelper.Resources.AuthenticationRealm, m_authData.Realm);
            return sOut;
        }


        private string GetHostName()
        {
            // Example: host 'server' with port 8080 gives 'server:8080'; port 80 gives just
            // 'server'.
            string sOut = m_authData.HostName +
                         ((m_authData.Port != 80)
                             ? ":" + m_authData.Port
                             : string.Empty);
            return sOut;
        }
        #endregion
    }
}
