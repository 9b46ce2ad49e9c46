/*
 * Edits service, host and port of the entry selected in the main window; OK writes them back to
 * that entry, as AddServiceWindow writes its new entry into the main window's list.
 */
using System;
using System.Windows;

namespace SybeNix
{
    public partial class EditService : Window
    {
        public EditService(string service, string host, int port)
        {
            InitializeComponent();
            TextBoxServiceInput.Text = service;
            TextBoxHostInput.Text = host;
            TextBoxPortInput.Text = port.ToString();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            var window = (MainWindow)Application.Current.MainWindow;
            try
            {
                var port = Convert.ToInt32(TextBoxPortInput.Text);
                var urlData = (UrlData)window.Data.SelectedCells[0].Item;
                urlData.Service = TextBoxServiceInput.Text;
                urlData.Host = TextBoxHostInput.Text;
                urlData.Port = port;
                Close();
            }
            catch (Exception)
            {
                MessageBox.Show("Bitte füllen sie alle Felder aus.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
