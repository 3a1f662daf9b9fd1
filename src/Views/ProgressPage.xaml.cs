/*
 * Code-behind of the progress page view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WpfCommonInstaller.Views
{
    public partial class ProgressPage : UserControl
    {
        public ProgressPage()
        {
            InitializeComponent();
        }
    }
}
