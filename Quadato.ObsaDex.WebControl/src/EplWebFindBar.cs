/*
 * Horizontal find bar with a label, a search box and Next, Previous and Close buttons, all
 * captioned from WebControlHelper.Resources. Show attaches the bar to an EplWebControl, makes it
 * visible and focuses the search box. Finding and closing act on that control's CefSharp browser
 * host. In the search box, Enter searches forward and Escape closes the bar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Bar to find text in the page of an EplWebControl (shown with F3 or the context menu).
    /// </summary>
    public class EplWebFindBar : StackPanel
    {
        private readonly TextBox m_SearchText = new TextBox { MinWidth = 150 };
        /// <summary>
        /// Null until Show runs; before that, Find does nothing and Close only hides the bar.
        /// </summary>
        private EplWebControl m_WebControl;

        public EplWebFindBar()
        {
            var res = WebControlHelper.Resources;
            Orientation = Orientation.Horizontal;
            Children.Add(new Label { Content = res.Find });
            Children.Add(m_SearchText);
            Children.Add(CreateButton(res.FindNext, () => Find(true)));
            Children.Add(CreateButton(res.FindPrevious, () => Find(false)));
            Children.Add(CreateButton(res.CloseFindBar, Close));
            m_SearchText.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter) Find(true);
                else if (e.Key == Key.Escape) Close();
            };
        }

        public void Show(EplWebControl webControl)
        {
            m_WebControl = webControl;
            Visibility = Visibility.Visible;
            m_SearchText.Focus();
        }

        private static Button CreateButton(string text, System.Action action)
        {
            var button = new Button { Content = text };
            button.Click += (sender, e) => action();
            return button;
        }

        private void Find(bool bForward)
        {
            // Empty text starts no search. The search ignores case and continues the previous one
            // (matchCase false, findNext true).
            if (!string.IsNullOrEmpty(m_SearchText.Text))
                m_WebControl?.GetBrowser()?.GetHost().Find(m_SearchText.Text, bForward, false, true);
        }

        private void Close()
        {
            // Ends the search and clears the found selection before the bar is collapsed.
            m_WebControl?.GetBrowser()?.GetHost().StopFinding(true);
            Visibility = Visibility.Collapsed;
        }
    }
}
