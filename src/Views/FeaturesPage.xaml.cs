/*
 * Code-behind of the features page view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WpfCommonInstaller.Views
{
    public partial class FeaturesPage : UserControl
    {
        public FeaturesPage()
        {
            InitializeComponent();
        }
    }
}
