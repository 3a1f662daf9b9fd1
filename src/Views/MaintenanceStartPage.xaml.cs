/*
 * Code-behind of the maintenance start page view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WpfCommonInstaller.Views
{
    public partial class MaintenanceStartPage : UserControl
    {
        public MaintenanceStartPage()
        {
            InitializeComponent();
        }
    }
}
