/*
 * Empty startup window that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quadato.IdentityClient
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
