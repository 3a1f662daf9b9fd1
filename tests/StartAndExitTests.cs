/*
 * Tests of startup detection and of quitting through the start page's exit command.
 */
using BurnStandIn;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.ViewModels;
using Xunit;
using static WpfCommonInstaller.Tests.Installer;

namespace WpfCommonInstaller.Tests
{
    public class StartAndExitTests
    {
        /// <summary>
        /// Detection must list packages in engine order and copy their states and features.
        /// JavaInstaller is present yet stays unchecked; for DualConnector, the local DCProxy is
        /// checked and the absent SmartConnectorPlus is not.
        /// </summary>
        [Fact]
        public void Start_DetectsPackagesAndFeaturesAndChecksWhatIsInstalled()
        {
            BurnEngine engine = new BurnEngine();
            engine.Packages.Add(Package(Constants.DualConnectorIdentifier, PackageState.Present, Constants.DCProxy, "-" + Constants.SmartConnectorPlus));
            engine.Packages.Add(Package(Constants.SmartConnectorIdentifier, PackageState.Absent));
            engine.Packages.Add(Package(Constants.JavaInstallerIdentifier, PackageState.Present));

            var packages = Start(engine).Bootstrapper.ParamsModel.Packages;

            // These literals tie the Constants identifiers to these exact strings.
            Assert.Equal(new[] { "DualConnector", "SmartConnector", "JavaInstaller" }, packages.ConvertAll(p => p.Id));
            Assert.Equal(PackageState.Present, packages[0].PackageState);
            Assert.True(packages[0].IsChecked);
            Assert.False(packages[1].IsChecked);
            Assert.False(packages[2].IsChecked);
            Assert.Equal(FeatureState.Absent, packages[0].Features[1].FeatureDetectedState);
            Assert.True(packages[0].Features[0].IsChecked);
            Assert.False(packages[0].Features[1].IsChecked);
        }

        /// <summary>
        /// ExitCommand passes ActionResult to Quit as an int, and UserExit must give 1602.
        /// </summary>
        [Fact]
        public void ExitCommand_QuitsWithTheActionResult()
        {
            BurnEngine engine = new BurnEngine();
            MainViewModel shell = Start(engine);
            shell.Bootstrapper.ActionResult = ActionResult.UserExit;

            ((MaintenanceStartPageViewModel)shell.CurrentPage).ExitCommand.Execute(null);

            // WaitOne(0) checks without waiting, so Quit must have run before Execute returned.
            Assert.True(engine.Quitted.WaitOne(0));
            Assert.Equal(1602, engine.ExitCode);
        }
    }
}
