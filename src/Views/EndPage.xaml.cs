/*
 * Code-behind of the end page view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WpfCommonInstaller.Views
{
    public partial class EndPage : UserControl
    {
        public EndPage()
        {
            InitializeComponent();
        }
    }
}
