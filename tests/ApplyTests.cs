using System.Collections.Generic;
using System.Linq;
using BurnStandIn;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using WpfCommonInstaller.ViewModels;
using Xunit;
using static WpfCommonInstaller.Tests.Installer;

namespace WpfCommonInstaller.Tests
{
    /// <summary>
    /// One class, so the tests that touch the LANLARA keys run one after another.
    /// </summary>
    public class ApplyTests : System.IDisposable
    {
        private const string KeyPath = @"Software\LANLARA\";
        private readonly BurnEngine _engine = new BurnEngine();
        private readonly List<PageViewModel> _pages = new List<PageViewModel>();

        public ApplyTests()
        {
            // DualConnector is installed with DCProxy local and SmartConnectorPlus absent (the
            // leading minus); SmartConnector is not installed.
            _engine.Packages.Add(Package(Constants.DualConnectorIdentifier, PackageState.Present, Constants.DCProxy, "-" + Constants.SmartConnectorPlus));
            _engine.Packages.Add(Package(Constants.SmartConnectorIdentifier, PackageState.Absent));
        }

        public void Dispose()
        {
            // false means no exception when the tree is missing, as after tests that never create
            // it.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
        }

        /// <summary>
        /// Starts the installer, records each CurrentPage change, runs the command the caller picks
        /// from the start page, and waits for the end page. The handler is attached after Start, so
        /// _pages[0] is the first page after the start page. The caller may act before returning
        /// its command, as the Configure test does.
        /// </summary>
        private MainViewModel RunToEndPage(System.Func<MaintenanceStartPageViewModel, System.Windows.Input.ICommand> command)
        {
            MainViewModel shell = Start(_engine);
            shell.PropertyChanged += (s, e) => _pages.Add(shell.CurrentPage);
            command((MaintenanceStartPageViewModel)shell.CurrentPage).Execute(null);
            WaitFor(() => shell.CurrentPage is EndPageViewModel);
            return shell;
        }

        /// <summary>
        /// Both keys exist first; uninstall must remove both packages and both keys, though
        /// SmartConnector was never installed.
        /// </summary>
        [Fact]
        public void Uninstall_RemovesThePackagesAndTheKeyOfEveryListedPackage()
        {
            Registry.CurrentUser.CreateSubKey(KeyPath + Constants.DualConnectorIdentifier).Dispose();
            Registry.CurrentUser.CreateSubKey(KeyPath + Constants.SmartConnectorIdentifier).Dispose();

            MainViewModel shell = RunToEndPage(page => page.UninstallCommand);

            Assert.Equal(LaunchAction.Uninstall, _engine.PlannedAction);
            Assert.Equal("Удаление коннекторов из системы", ((ProgressPageViewModel)_pages[0]).OperationText);
            Assert.Equal(ActionResult.Success, shell.Bootstrapper.ActionResult);
            Assert.All(_engine.Packages, package => Assert.Equal(PackageState.Absent, package.State));
            Assert.Null(Registry.CurrentUser.OpenSubKey(KeyPath + Constants.DualConnectorIdentifier));
            Assert.Null(Registry.CurrentUser.OpenSubKey(KeyPath + Constants.SmartConnectorIdentifier));
        }

        /// <summary>
        /// DualConnector is the only installed package, so it is the only checked one, and repair
        /// must create its key.
        /// </summary>
        [Fact]
        public void Repair_RegistersTheFirstCheckedPackage()
        {
            MainViewModel shell = RunToEndPage(page => page.RepairCommand);

            Assert.Equal(LaunchAction.Repair, _engine.PlannedAction);
            Assert.Equal(ActionResult.Success, shell.Bootstrapper.ActionResult);
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(KeyPath + Constants.DualConnectorIdentifier));
        }

        /// <summary>
        /// With both packages absent nothing is checked, so repair still succeeds but creates no
        /// key.
        /// </summary>
        [Fact]
        public void Repair_WithNoPackageChecked_EndsWithoutRegistering()
        {
            _engine.Packages[0].State = PackageState.Absent;

            MainViewModel shell = RunToEndPage(page => page.RepairCommand);

            Assert.Equal(ActionResult.Success, shell.Bootstrapper.ActionResult);
            Assert.Null(Registry.CurrentUser.OpenSubKey(KeyPath + Constants.DualConnectorIdentifier));
        }

        /// <summary>
        /// JavaInstaller is present but starts unchecked, so it is planned Absent. Ticking
        /// SmartConnector plans it Present. Unticking DCProxy plans both DualConnector features
        /// Absent; the package changes even though it stays Present.
        /// </summary>
        [Fact]
        public void Configure_PlansAndAppliesTheChosenPackagesAndFeatures()
        {
            _engine.Packages.Add(Package(Constants.JavaInstallerIdentifier, PackageState.Present));

            MainViewModel shell = RunToEndPage(page =>
            {
                page.ConfigureCommand.Execute(null);
                FeaturesPageViewModel features = (FeaturesPageViewModel)_pages[0];
                features.Packages[0].Features[0].IsChecked = false;
                features.Packages[1].IsChecked = true;
                return features.InstallCommand;
            });

            Assert.Equal(LaunchAction.Install, _engine.PlannedAction);
            Assert.Equal(new[] { RequestState.Present, RequestState.Present, RequestState.Absent }, _engine.Packages.Select(p => p.Requested).ToArray());
            Assert.Equal(new[] { FeatureState.Absent, FeatureState.Absent }, _engine.Packages[0].Features.Select(f => f.Requested).ToArray());
            Assert.Equal(ActionResult.Success, shell.Bootstrapper.ActionResult);
            Assert.Equal(new[] { PackageState.Present, PackageState.Present, PackageState.Absent }, _engine.Packages.Select(p => p.State).ToArray());
            Assert.Equal(new[] { FeatureState.Absent, FeatureState.Absent }, _engine.Packages[0].Features.Select(f => f.State).ToArray());
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(KeyPath + Constants.DualConnectorIdentifier));
        }

        [Fact]
        public void CancelDuringTheApply_StopsItWithUserExit()
        {
            MainViewModel shell = RunToEndPage(page =>
            {
                page.Shell.Bootstrapper.ExecutePackageBegin += (s, e) => ((ProgressPageViewModel)_pages[0]).CancelCommand.Execute(null);
                return page.UninstallCommand;
            });

            Assert.Equal(ActionResult.UserExit, shell.Bootstrapper.ActionResult);
            Assert.Equal(PackageState.Present, _engine.Packages[0].State);
        }

        [Fact]
        public void FailingPackage_EndsWithFailure()
        {
            _engine.Packages[0].Fails = true;

            MainViewModel shell = RunToEndPage(page => page.UninstallCommand);

            Assert.Equal(ActionResult.Failure, shell.Bootstrapper.ActionResult);
            Assert.Equal(PackageState.Present, _engine.Packages[0].State);
        }
    }
}
