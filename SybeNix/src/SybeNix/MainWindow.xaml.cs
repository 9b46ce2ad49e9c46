/*
 * Shows URL reservations and their users in a grid, loading the collection at construction and
 * saving it when OK is pressed. Selection and edit events all lead to UpdateButtonState. It
 * enables the edit and remove buttons only when exactly one cell is selected and no edit is in
 * progress. m_bEditing is set on BeginningEdit and cleared on RowEditEnding, a user pick or a
 * drop-down close. The filter checkbox swaps ItemsSource between MyData and a fresh collection of
 * entries whose Service contains QUADATO in any case. Save failures raised as EUrlException are
 * written into the matching row's Fehler column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

using EUrlApi;

namespace SybeNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True from a grid's BeginningEdit until that row edit ends or a user is picked; while
        /// set, all three action buttons stay disabled.
        /// </summary>
        private bool m_bEditing = false;
        /// <summary>
        /// The master list; removals and Save always go through it, even when the grid shows a
        /// filtered copy.
        /// </summary>
        public UrlDataCollection MyData;

        public MainWindow()
        {
            InitializeComponent();

            MyData = new UrlDataCollection();
            // Loaded before it becomes DataContext, so the grid's {Binding} ItemsSource shows the
            // full list on first display.
            MyData.Load();
            this.DataContext = MyData;
        }

        /// <summary>
        /// Service buttons need exactly one selected cell, which SelectionUnit Cell with single
        /// selection allows. User removal also needs that row's SelectedUser.
        /// </summary>
        public void UpdateButtonState()
        {
            bool bEnableServiceChantes = false;
            bool bEnableUserRemove = false;

            // disable controls if editing
            if (m_bEditing == false)
            {
                // users could be edited if element is exactly one - no selection adds up twice
                if (Data.SelectedCells.Count == 1)
                {
                    // only then we can enable edit | remove
                    bEnableServiceChantes = true;

                    // check if the element has a user element
                    UrlData urlData = Data.SelectedCells[0].Item as UrlData;
                    // The null-conditional keeps user removal disabled when the cell's item is not
                    // a UrlData.
                    User user = urlData?.SelectedUser;
                    if (user != null)
                    {
                        bEnableUserRemove = true;
                    }
                }

            }
            // Called on every button update, whether or not an edit is in progress.
            MyData.allValid();
            //Remove service, no access if nothing  selected
            // Remove user, no access if no user selected
            // Edit service, same as remove , only one  service selected

            BtnRemoveService.IsEnabled = bEnableServiceChantes;
            BtnRemoveUser.IsEnabled = bEnableUserRemove;
            BtnEditService.IsEnabled = bEnableServiceChantes;
        }

        /// When selection changed we update the buttons
        private void Data_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void Data_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Shared by the main and detail grids, so an edit in either one disables the buttons.
            m_bEditing = true;
            UpdateButtonState();
        }

        private void Data_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void Data_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // RowEditEnding fires for both commit and cancel, so the flag clears either way.
            m_bEditing = false;
            UpdateButtonState();
        }

        /// Add new service opens a modal window
        private void BtnAddService_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes, and Owner keeps the dialog above this
            // window.
            AddServiceWindow addServiceWindow = new AddServiceWindow();

            // let parent fix the size of that modal window
            addServiceWindow.Owner = this;

            // modal window
            addServiceWindow.ShowDialog();
        }

        /// 
        /// Remove service removes an acl Service - remove DataCollection element
        /// 
        private void BtnRemoveService_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SelectedCells.Count == 1)
            {
                // Only a Yes answer deletes. The entry leaves MyData itself, so a filtered view
                // must be rebuilt afterwards.
                if (MessageBox.Show("Warnung: Beachten sie, das beim Löschen von URL-Diensten einige Komponenten möglicherweise nicht mehr ordnungsgemäß funktionieren. \n\n Wollen sie fortfahren?", "Warning",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    MyData.Remove(Data.SelectedCells[0].Item as UrlData);

                    // Update items to refresh view after delete
                    Data.Items.Refresh();
                    // Shows only Quadato entries if the filter is checked
                    if (CheckBox1.IsChecked == true)
                    {
                        // The filtered copy still holds the removed entry, so it is rebuilt from
                        // MyData. For example, Service "QuadaTo-Web" matches because both sides
                        // are lower-cased.
                        UrlDataCollection uri = new UrlDataCollection();

                        foreach (UrlData urlData in MyData)
                        {
                            if (urlData.Service.ToLower().Contains("QUADATO".ToLower()))
                            {
                                uri.Add(urlData);
                            }
                        }
                        Data.ItemsSource = uri;
                    }
                }
            }

            UpdateButtonState();
        }

        /// 
        /// Remove user removes the selected user from collection
        /// 
        private void BtnRemoveUser_Click(object sender, RoutedEventArgs e)
        {
            // Changes the shared UrlData object, so the result appears in the filtered and
            // unfiltered views alike.
            if (Data.SelectedCells.Count == 1)
            {
                UrlData urlData = Data.SelectedCells[0].Item as UrlData;
                User user = urlData?.SelectedUser;
                // SelectedUser is cleared after removal so UpdateButtonState cannot re-enable
                // removal for a user who is gone.
                if (user != null)
                {
                    // remove from observable collection
                    urlData.Users.Remove(user);

                    // tell other not to use that element anymore
                    urlData.SelectedUser = null;
                }
            }
        }

        private void DetailData_SelectionChanged(object senderAll, SelectionChangedEventArgs e)
        {
            // Only a single added row updates SelectedUser; a pure deselection leaves the old
            // value in place.
            if (e.AddedItems.Count == 1)
            {
                DataGrid senderElement = senderAll as DataGrid;
                // The detail grid's DataContext is the owning row's UrlData, so the pick is stored
                // on that entry.
                UrlData urlData = (UrlData)senderElement?.DataContext;
                User addedElement = e.AddedItems[0] as User;
                urlData.SelectedUser = addedElement;
                m_bEditing = false;
                UpdateButtonState();
            }
        }

        /// 
        /// if user is aborting remember also RowEditEnding and CellEditEnding shouldn't have got called        
        /// 
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // If our Cancel button is pressed, ask before closing the window
            // also it shouldn't trigger when user clicks cancel in editing mode
            if (btnCancel.IsCancel == false)
            {
                // IsCancel is left at its default false, so this prompt runs on every click, and
                // only Yes closes the window without saving.
                if (MessageBox.Show("Warnung: Die Änderungen wurden nicht gespeichert \n\n Wollen sie trotzdem Beenden?", "Warning",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // bye bye
                    this.Close();
                }
            }
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Close runs only if Save returns. On EUrlException the window stays open so the
                // error can be shown in the grid.
                MyData.Save();
                this.Close();
            }
            catch (EUrlException exc)
            {
                foreach (UrlData urlData in MyData)
                {
                    // get element which caused exception
                    if (urlData.URL == exc.Url)
                    {
                        // Every row with that URL gets the text, with the user appended directly:
                        // Message "Denied: " and User "X" give "Denied: X".
                        urlData.ErrorMessage = exc.Message + exc.User;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Called after ItemsSource is replaced. It clears the edit flag and disables the buttons
        /// directly instead of going through UpdateButtonState.
        /// </summary>
        private void Reset()
        {
            this.m_bEditing = false;
            this.BtnRemoveService.IsEnabled = false;
            this.BtnRemoveUser.IsEnabled = false;
            this.BtnEditService.IsEnabled = false;
        }

        public void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // quadato only is checked - shows only quadato urls
            {
                // A new collection is built on each check, holding the same UrlData objects. Cell
                // edits therefore reach MyData's entries, but additions or removals on this copy
                // do not.
                UrlDataCollection uri = new UrlDataCollection();

                foreach (UrlData urlData in MyData)
                {
                    if (urlData.Service.ToLower().Contains("QUADATO".ToLower()))
                    {
                        uri.Add(urlData);
                    }
                }

                Data.ItemsSource = uri;
            }
            Reset();
        }

        private void Checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Setting null first forces the grid to rebind, even if ItemsSource already referred
            // to MyData.
            Data.ItemsSource = null;
            Data.ItemsSource = MyData;
            Reset();
        }

        private void BtnEditService_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SelectedCells.Count == 1)
            {
                UrlData urlData = Data.SelectedCells[0].Item as UrlData;

                // The dialog receives the three values, not the UrlData itself.
                EditService editDlg = new EditService(urlData.Service, urlData.Host, urlData.Port);
                // let parent fix the size of that modal window
                editDlg.Owner = this;
                // modal window
                editDlg.ShowDialog();

                UpdateButtonState();
            }
        }

        ///
        /// User picked a user from combobox
        /// 
        private void ComboBox_1_DropDownClosed(object sender, EventArgs e)
        {
            if (Data.SelectedCells.Count == 1)
            {
                // Only when the row has no SelectedUser yet is the user looked up from the combo
                // box's picked text.
                UrlData urlData = Data.SelectedCells[0].Item as UrlData;
                User user = urlData?.SelectedUser;
                if (user == null)
                {
                    // this is a tricky workaround. if DataGrid User column contains  a comboBox, then binding does not work.
                    // not sure what's different when compare to complex combobox
                    ComboBox comboBoxElement = sender as ComboBox;
                    if (comboBoxElement != null)
                    {
                        string strItem = comboBoxElement.SelectedItem as string;
                        if (strItem != null)
                        {
                            // First takes the earliest user whose Name equals the text exactly,
                            // case-sensitively, and throws if none matches.
                            urlData.SelectedUser = urlData.Users.Where(element => element.Name == strItem).First();

                        }
                    }
                }
            }
            // Cleared even when no lookup happened, so closing the drop-down always lets the
            // buttons re-enable.
            m_bEditing = false;
            UpdateButtonState();
        }
    }
}
