/*
 * View model of the last page; its exit command quits the engine with the bootstrapper's
 * ActionResult as exit code.
 */
using WpfCommonInstaller.Infrastructure;
using WpfCommonInstaller.Interfaces;

namespace WpfCommonInstaller.ViewModels
{
    public class EndPageViewModel : PageViewModel
    {
        public EndPageViewModel(IShell shell)
            : base(shell)
        {
            ExitCommand = new RelayCommand(o => Shell.Exit());
        }

        public RelayCommand ExitCommand { get; private set; }
    }
}
