/*
 * WPF window whose code-behind only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;


namespace LogfileViewer
{
    public partial class CommonDataWindow : Window
    {
        // Constructor.
        public CommonDataWindow()
        {
            // Loads the XAML content; named elements are null before this call.
            this.InitializeComponent();
        }
    }
}
