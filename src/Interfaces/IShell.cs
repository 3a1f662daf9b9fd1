/*
 * What page view models need from the shell: the bootstrapper, page navigation and exit.
 */
using WpfCommonInstaller.Enums;

namespace WpfCommonInstaller.Interfaces
{
    public interface IShell
    {
        CustomBootstrapperApplication Bootstrapper { get; }
        void Navigate(Pages page);
        void Exit();
    }
}
