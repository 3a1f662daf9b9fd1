/*
 * Base of the page view models; each gets the shell it navigates and exits through.
 */
using WpfCommonInstaller.Interfaces;

namespace WpfCommonInstaller.ViewModels
{
    public class PageViewModel : ViewModel
    {
        public PageViewModel(IShell shell)
        {
            Shell = shell;
        }

        public IShell Shell { get; private set; }
    }
}
