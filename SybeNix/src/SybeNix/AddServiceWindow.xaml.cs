/*
 * Collects a host, port, service and user for a new URL entry and appends it to the main window's
 * list. The window is its own data context and validation source: the text boxes bind to Host,
 * Service and Port, and WPF checks them through the indexer, which leaves the latest message in
 * Error. Leaving the port box compares it with ports already listed. The picker button adds a
 * directory name to the user combo box. The add button then builds the entry, closes, and
 * reapplies the main window's service filter when its checkbox is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace SybeNix
{
    /// <summary>
    ///     Interaction logic for AddServiceWindow.xaml
    /// </summary>
    public partial class AddServiceWindow : Window, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Starts as "+" so the Host field passes the non-empty check before anything is typed.
        /// </summary>
        private string _host = "+";

        /// <summary>
        /// Backs the user combo box; every pick during this window's lifetime is added to this same
        /// collection.
        /// </summary>
        private readonly AllUserAndGroups _allUserAndGroups = new AllUserAndGroups();

        private string _service = "";
        /// <summary>
        /// Starts at 0, which lies outside 1 to 65535, so the Port field reports an error until a
        /// valid port is entered.
        /// </summary>
        private int _port;

        /// <summary>
        /// Holds only the message from the most recent validation call, so it reflects whichever
        /// property WPF checked last; the add button reads it.
        /// </summary>
        public string Error { get; set; } = "";

        public event PropertyChangedEventHandler PropertyChanged;

        public AddServiceWindow()
        {
            InitializeComponent();
            // Lets the XAML bindings resolve Host, Service and Port against this window.
            DataContext = this;
        }

        public string Service
        {
            get => _service;
            set
            {
                if (_service != value)
                {
                    _service = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Host
        {
            get => _host;
            set
            {
                if (_host != value)
                {
                    _host = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int Port
        {
            get => _port;
            set
            {
                if (_port != value)
                {
                    _port = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// WPF calls this for each binding marked ValidatesOnDataErrors; a non-empty result marks
        /// that text box invalid.
        /// </summary>
        public string this[string propertyName]
        {
            get => GetErrorForProperty(propertyName);
        }

        private string GetErrorForProperty(string propertyName)
        {
            // Cleared first so a property that passes leaves Error empty, even if another property
            // failed on an earlier call.
            Error = "";
            switch (propertyName)
            {
                case "Service":
                    if (string.IsNullOrWhiteSpace(_service))
                    {
                        Error = "Service darf nicht leer sein.";
                        return Error;
                    }

                    break;
                case "Host":
                    if (string.IsNullOrWhiteSpace(_host))
                    {
                        Error = "Host darf nicht leer sein.";
                        return Error;
                    }

                    break;
                case "Port":
                    // Accepts the TCP port range, e.g. 80 or 8080; 0 and 70000 are rejected.
                    if (_port < 1 || _port > 65535)
                    {
                        Error = "Port Auseerhalb des erlaubten Bereichs.";
                        return Error;
                    }

                    break;
            }

            // Property names not listed above are always valid.
            return string.Empty;
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, e.g. "Port" from the Port setter.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void BtnAddService_Click(object sender, RoutedEventArgs e)
        {
            // Requires the application's main window to be a MainWindow, whose MyData list and
            // Data grid receive the new entry.
            var window = (MainWindow)Application.Current.MainWindow;
            var urlData = new UrlData(false);
            try
            {
                // Error holds only the property validated last, so all three are checked again here;
                // the first one that fails leaves its message in Error.
                if (!string.IsNullOrEmpty(GetErrorForProperty("Port")) || !string.IsNullOrEmpty(GetErrorForProperty("Host")) || !string.IsNullOrEmpty(GetErrorForProperty("Service")))
                {
                    MessageBox.Show(Error, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                urlData.Host = TextBoxHostInput.Text;
                urlData.Service = TextBoxServiceInput.Text;
                // Throws FormatException for non-numeric text such as "80a", which the catch
                // reports as unfilled fields.
                urlData.Port = Convert.ToInt32(TextBoxPortInput.Text);
                // With no user chosen SelectedItem is null, so this throws and the catch shows the
                // same message.
                urlData.Users.Add(new User(CB_User.SelectedItem.ToString()));
                window.MyData.Add(urlData);
                // Selects and focuses the new entry in the grid so it is in view after the dialog
                // closes.
                window.Data.SelectedItem = urlData;
                window.Data.Focus();
                // Closing does not end this handler; the filter below still runs against the main
                // window.
                Close();
                if (window.CheckBox1.IsChecked == true)
                {
                    // Rebuilds the filtered copy as the check box does, so it holds the new entry.
                    window.CheckBox_Checked(null, null);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Bitte füllen sie alle Felder aus.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TextBoxPortInput_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs only when focus leaves the port box, so typing alone does not update the
            // warning.
            var window = (MainWindow)Application.Current.MainWindow;
            var data = new List<string>();
            foreach (var i in window.MyData)
            {
                // Stored ports become decimal strings and are compared with the raw box text, so
                // only exact text matches.
                data.Add(i.Port.ToString());
            }

            if (data.Contains(TextBoxPortInput.Text))
            {
                // Blocks adding a duplicate port and shows the red warning; the else branch clears
                // both once the port is free.
                BtnAddService2.IsEnabled = false;
                labelPortBelegt.Visibility = Visibility.Visible;
            }
            else
            {
                BtnAddService2.IsEnabled = true;
                labelPortBelegt.Visibility = Visibility.Hidden;
            }
        }

        private void ADobjectPicker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ObjectTypes allowedTypes = ObjectTypes.All,
                    defaultTypes = ObjectTypes.All;
                Locations allowedLocations = Locations.All,
                    defaultLocations = Locations.All;

                // Single-selection picker allowing every object type and location.
                var dialog =
                    new DirectoryObjectPickerDialog
                    {
                        AllowedObjectTypes = allowedTypes,
                        DefaultObjectTypes = defaultTypes,
                        AllowedLocations = allowedLocations,
                        DefaultLocations = defaultLocations,
                        MultiSelect = false,
                        TargetComputer = string.Empty,
                        SkipDomainControllerCheck = true,
                        ShowAdvancedView = false
                    };

                if (CB_User.SelectedItem is ADsPathsProviders)
                {
                    dialog.Providers = (ADsPathsProviders)CB_User.SelectedItem;
                }

                var username = string.Empty;
                var password = string.Empty;
                if (username.Length > 0)
                {
                    dialog.SetCredentials(username, password);
                }

                dialog.AttributesToFetch.Add(string.Empty);

                var dialogResult = dialog.ShowDialog();

                // With no objects returned the loop does nothing and the length check below skips
                // the list update.
                var records = dialog.SelectedObjects;
                var sb = new StringBuilder();

                for (var i = 0; i <= records.Length - 1; i++)
                {
                    var attrvalue = "";
                    try
                    {
                        // Objects with a UPN are shown by the down-level name NameTranslator
                        // returns.
                        if (!string.IsNullOrEmpty(records[i].Upn))
                        {
                            attrvalue = NameTranslator.TranslateUpnToDownLevel(records[i].Upn);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed translation puts the exception type and message in place of the
                        // name.
                        attrvalue = ex.GetType().Name + ": " + ex.Message;
                    }

                    // A result of at most one character falls back to the object's Name; e.g. no
                    // UPN gives "", so Name is appended followed by the empty text.
                    if (attrvalue.Length <= 1)
                    {
                        sb.Append(records[i].Name);
                    }

                    sb.Append(attrvalue);

                    for (var j = 0; j < records[i].FetchedAttributes.Length; j++)
                    {
                        var attrname = dialog.AttributesToFetch[j];
                        var value = records[i].FetchedAttributes[j];

                        if (value is not System.Collections.IEnumerable || value is byte[] || value is string)
                        {
                            value = new[] { value };
                        }
                    }
                }

                if (records.Length >= 1)
                {
                    // The names of all picked objects are joined into one string and added as a
                    // single combo entry.
                    _allUserAndGroups.Add(sb.ToString());

                    CB_User.ItemsSource = _allUserAndGroups;
                    // Rebinds and opens the drop-down so the new entry can be chosen at once.
                    CB_User.IsDropDownOpen = true;
                }
            }
            catch (Exception er)
            {
                // Any picker failure is shown with the full exception text and leaves the window
                // open.
                MessageBox.Show(er.ToString());
            }
        }
    }
}
