/*
 * Shows a small window that lists finished-job messages, fades in, then fades out on its own, and
 * remembers its screen position in user settings between openings. ClientReceiver keeps one
 * instance while Valid is true and adds further job IDs and messages to it, and the ID list keeps
 * a job from being added twice. Two completion handlers chain the timing: after the fade-in the
 * BlendOut storyboard resource is started, and after that the window closes unless it was clicked.
 * A first click freezes the window fully visible, later clicks drag it, and closing it in any way
 * marks it invalid and saves its position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Interop;

namespace Quadato.IxmeZo.BSClientGui
{
    public partial class PopupWindow : Window
    {
        #region ctor
        protected PopupWindow()
        {
            m_bValid = true;

            this.InitializeComponent();

            title.Content = Properties.Resources.PopupTitleOne;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            // Set once a stored X position exists; each coordinate is then applied only if it
            // parses as a double.
            bool bNoPosition = false;
            try
            {
                Quadato.DorvaLix.Base.Settings settings = new Quadato.DorvaLix.Base.Settings();
                if (settings.ExistSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosX"))
                {
                    string strPosX = settings.GetStringSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosX", 0);
                    string strPosY = settings.GetStringSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosY", 0);
                    double posX, posY;
                    if (double.TryParse(strPosX, out posX))
                    {
                        this.Left = posX;
                    }
                    if (double.TryParse(strPosY, out posY))
                    {
                        this.Top = posY;
                    }
                    bNoPosition = true;
                }
            }
            catch (Exception ex)
            {
            }

            // Without a stored position the window sits at the bottom right of the primary screen.
            // For example, a 300 by 100 window on a 1920 by 1080 screen gets Left 1920-300-50 =
            // 1570 and Top 1080-100-80 = 900.
            if (!bNoPosition)
            {
                this.Left = System.Windows.SystemParameters.PrimaryScreenWidth - Width - 50;
                this.Top = System.Windows.SystemParameters.PrimaryScreenHeight - Height - 80;
            }
        }

        public PopupWindow(Window parent) : this()
        {
            this.Owner = parent;
        }
        #endregion

        public string ContentText
        {
            get
            {
                return m_strContent;
            }
            set
            {
                this.m_strContent = value;
                JobResult.Text = this.m_strContent;
            }
        }

        /// <summary>
        /// The first message replaces the empty content; later non-empty ones go on a new line, and
        /// empty text is ignored.
        /// </summary>
        public void AddContent(string newText)
        {
            if (m_strContent.Length == 0)
            {
                ContentText = newText;
                return;
            }

            if (newText != null && newText.Length > 0)
            {
                ContentText = m_strContent + "\n" + newText;
            }
        }

        public bool Valid
        {
            get
            {
                return m_bValid;
            }
        }

        /// <summary>
        /// The count starts at 1 for the first job, so the first call shows 2 in the plural title.
        /// </summary>
        public void RaiseJobNo()
        {
            m_nJobcount++;
            string strTitle = Properties.Resources.PopupTitleMore;
            title.Content = string.Format(strTitle, m_nJobcount);
        }

        public bool ContainsId(string strId)
        {
            if (m_listIDs.Contains(strId))
            {
                return true;
            }
            return false;
        }

        public void AddID(string strId)
        {
            this.m_listIDs.Add(strId);
        }

        #region Private members

        private List<string> m_listIDs = new List<string>();
        private int m_nJobcount = 1;

        private string m_strContent = "";

        #endregion

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Guards against re-entry while a click is still being handled.
            if (m_bHandlingClick)
            {
                return;
            }

            if (!m_bClicked)
            {
                m_bHandlingClick = true;
                m_bClicked = true;

                // stop Storyboard
                BlendIn.Remove();
                if (m_StoryBoardBlendOut != null)
                {
                    m_StoryBoardBlendOut.Remove();
                }
                JobResultWindow.BeginAnimation(Window.OpacityProperty, null);
                JobResultWindow.Opacity = 1.0;
                m_bHandlingClick = false;
                return;
            }

            m_bHandlingClick = true;
            // DragMove requires the left button to be down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
            m_bHandlingClick = false;
        }

        bool m_bClicked; // click aborts waiting time
        bool m_bHandlingClick;
        bool m_bValid;
        Storyboard m_StoryBoardBlendOut;

        /// <summary>
        /// Seeking to zero gives a newly added job the full display time. Before the fade-in ends
        /// the storyboard is still null and nothing happens.
        /// </summary>
        public void RestartWaiting()
        {
            if ((!m_bClicked) && (m_StoryBoardBlendOut != null))
            {
                m_StoryBoardBlendOut.Seek(TimeSpan.Zero);
            }   
        }

        private void Storyboard_Completed_In(object sender, EventArgs e)
        {
            if (!m_bClicked)
            {
                // Looked up when first needed and kept so RestartWaiting and a click can reach it.
                m_StoryBoardBlendOut = this.TryFindResource("BlendOut") as Storyboard;
                if (!m_bClicked)
                {
                    m_StoryBoardBlendOut.Begin();
                }
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            if (!m_bClicked)
            {
                m_bValid = false;
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            m_bValid = false;
            this.Close();
        }

        /// <summary>
        /// Saves RestoreBounds, the normal-state position, as strings in the current culture's
        /// format, which the constructor parses back with double.TryParse. Each setting is added
        /// before it is set.
        /// </summary>
        private void JobResultWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_bValid = false;

            Quadato.DorvaLix.Base.Settings settings = new Quadato.DorvaLix.Base.Settings();
            settings.AddStringSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosX", new string[] { }, new string[] { }, Quadato.DorvaLix.Base.ISettings.CreationFlag.Insert);
            settings.SetStringSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosX", RestoreBounds.Left.ToString(), 0);

            settings.AddStringSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosY", new string[] { }, new string[] { }, Quadato.DorvaLix.Base.ISettings.CreationFlag.Insert);
            settings.SetStringSetting("USER.DIALOGSETTINGS.BSClientGui.PopupPosY", RestoreBounds.Top.ToString(), 0);

        }
    }
}
