/*
 * Shell view model: its constructor subscribes to DetectComplete and starts detection, and when
 * detection ends it shows the maintenance start page. Navigate builds a new page view model on
 * every move, so no page keeps state across visits, and a Pages value outside the switch leaves
 * the page unchanged. Raising CurrentPage lets MainView swap its content. Exit passes the
 * bootstrapper's ActionResult to the engine as the exit code, so ActionResult must be set before
 * Exit.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.Interfaces;

namespace WpfCommonInstaller.ViewModels
{
    /// <summary>
    /// The shell MainView shows: it has the engine detect, then holds the current page.
    /// </summary>
    public class MainViewModel : ViewModel, IShell
    {
        private PageViewModel _currentPage;

        public MainViewModel(CustomBootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
            // Subscribed before Detect, because the engine detects on its own thread and may
            // complete before the constructor returns.
            Bootstrapper.DetectComplete += OnBootstrapperDetectComplete;
            Bootstrapper.Engine.Detect();
        }

        public CustomBootstrapperApplication Bootstrapper { get; private set; }

        public PageViewModel CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        private void OnBootstrapperDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Unsubscribing makes the handler run once, so any later detection cannot reset the
            // page.
            Bootstrapper.DetectComplete -= OnBootstrapperDetectComplete;
            Navigate(Pages.MaintenanceStartPage);
        }

        public void Navigate(Pages page)
        {
            switch (page)
            {
                case Pages.MaintenanceStartPage:
                    CurrentPage = new MaintenanceStartPageViewModel(this);
                    break;
                case Pages.FeaturesPage:
                    CurrentPage = new FeaturesPageViewModel(this);
                    break;
                case Pages.ProgressPage:
                    CurrentPage = new ProgressPageViewModel(this);
                    break;
                case Pages.EndPage:
                    CurrentPage = new EndPageViewModel(this);
                    break;
            }
        }

        public void Exit()
        {
            Bootstrapper.Engine.Quit((int)Bootstrapper.ActionResult);
        }
    }
}
