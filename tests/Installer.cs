using System;
using System.Threading;
using BurnStandIn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.ViewModels;
using Xunit;

namespace WpfCommonInstaller.Tests
{
    /// <summary>
    /// Starts the installer as Burn and MainView do, on the engine stand-in.
    /// </summary>
    public static class Installer
    {
        public static BurnPackage Package(string id, PackageState state, params string[] localAndAbsentFeatures)
        {
            BurnPackage package = new BurnPackage { Id = id, State = state };
            // A leading '-' marks the feature Absent and the rest are Local, so "-X" gives id X,
            // Absent.
            foreach (string feature in localAndAbsentFeatures)
                package.Features.Add(new BurnFeature { Id = feature.TrimStart('-'), State = feature.StartsWith("-") ? FeatureState.Absent : FeatureState.Local });
            return package;
        }

        public static MainViewModel Start(BurnEngine engine)
        {
            Command command = new Command();
            CustomBootstrapperApplication bootstrapper = (CustomBootstrapperApplication)new BootstrapperApplicationFactory().Create(engine, ref command);
            // Set before MainViewModel requests Detect, which calls back through Application.
            engine.Application = bootstrapper;
            // This stands in for MainView by building the shell without WPF and then waiting until
            // detect reaches the start page.
            MainViewModel shell = new MainViewModel(bootstrapper);
            WaitFor(() => shell.CurrentPage is MaintenanceStartPageViewModel);
            return shell;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Fails after 10 seconds instead of hanging when the engine thread never gets there.
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)));
        }
    }
}
