/*
 * A path-entry text box that keeps all of EplTextBox's model binding and dialog wiring and changes
 * only its context menu. The special-character entry is replaced, at the same position, by an
 * entry that lets the model insert a path variable at the current selection. Inserting pushes the
 * text into the model, lets the model edit Value, then refreshes the text, marks the dialog
 * modified and places the caret after the insertion.
 */
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System.Windows;
using System.Windows.Controls;

namespace Quadato.ObsaDex.WPF.Controls
{
    public class EplPathTextBox : EplTextBox
    {
        static EplPathTextBox()
        {
        }

        public EplPathTextBox()
        {
        }

        #region ContextMenu Event

        /// <summary>
        /// OnAddContextMenu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void AddContextMenu(object sender, ContextMenuEventArgs e)
        {
            // The base builds the menu once per element. On the first opening the
            // special-character item is found and swapped; on later openings it is gone, so the
            // search finds nothing and the menu stays as it is.
            if (Model != null)
            {
                base.AddContextMenu(sender, e);
                FrameworkElement fe = e.Source as FrameworkElement;
                ContextMenu contextMenu = fe.ContextMenu;
                if (contextMenu != null)
                {
                    int iSpecialCharIndex = -1;
                    foreach (object item in contextMenu.Items)
                    {
                        // Items are matched by their localized header, so this depends on the same
                        // resource string the base used when building the menu.
                        if (item is MenuItem mi && mi.Header != null
                            && mi.Header.Equals(SDKResources.GetStringValue("ContextMenuSpecialCharacter")))
                        {
                            iSpecialCharIndex = contextMenu.Items.IndexOf(mi);
                            break;
                        }
                    }

                    if (iSpecialCharIndex > -1)
                    {
                        contextMenu.Items.RemoveAt(iSpecialCharIndex);
                        MenuItem menuItem = new MenuItem();
                        menuItem.Header = SDKResources.GetStringValue("ContextMenuInsertPathVariable");
                        menuItem.Click += ContextMenuInsertPathVariable;
                        contextMenu.Items.Insert(iSpecialCharIndex, menuItem);
                    }
                }
            }
        }

        /// <summary>
        /// ContextMenuInsertPathVariable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuInsertPathVariable(object sender, RoutedEventArgs e)
        {
            // The selection is captured as start and end offsets before anything changes the text;
            // for example, start 4 with length 3 gives end 7.
            int iSelectionStart = SelectionStart;
            int iSelectionEnd = SelectionStart + SelectionLength;
            System.Windows.Data.BindingExpression be = GetBindingExpression(TextBox.TextProperty);

            // update Value (inref param) from TextBox.Text
            if (be != null)
            {
                if (be.Status == System.Windows.Data.BindingStatus.Active
                    || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                {
                    be.UpdateSource();
                }
            }

            // edit Value (inref param)
            if (Model.InsertPathVariable(iSelectionStart, iSelectionEnd, out int iCursor) && be != null)
            {
                // update TextBox.Text from Value (inref param)
                if (be.Status == System.Windows.Data.BindingStatus.Active
                    || be.Status == System.Windows.Data.BindingStatus.AsyncRequestPending)
                {
                    be.UpdateTarget();
                }
                if (m_IDialogState.IsAlive && ((IDialogState)m_IDialogState.Target).DialogStateManager != null)
                {
                    ((IDialogState)m_IDialogState.Target).DialogStateManager.setModified();
                }

                // On success the caret moves to the old start plus the offset returned by the
                // model, with nothing selected. For example, start 4 and iCursor 10 put it at 14.
                SelectionStart = iSelectionStart + iCursor;
                SelectionLength = 0;
            }
            else
            {
                // Reached when the model declines, and also when it succeeded but no binding
                // exists; either way the original selection is restored.
                SelectionStart = iSelectionStart;
                SelectionLength = iSelectionEnd - iSelectionStart;
            }
        }
        #endregion
    }
}
