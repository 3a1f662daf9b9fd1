using System.Windows;
using WpfCommonInstaller.ViewModels;

namespace WpfCommonInstaller.Views
{
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            MainViewModel shell = new MainViewModel(((App)Application.Current).Bootstrapper);
            DataContext = shell;
            // Closing the window ends the program as ExitCommand does.
            Closed += (sender, args) => shell.Exit();
        }
    }
}
