/*
 * Tests of ParamsModel's change events and of RunApplicationViewModel.Run, without an engine.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.ViewModels;
using Xunit;
using static WpfCommonInstaller.Tests.Installer;

namespace WpfCommonInstaller.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Each property is set more than once, yet each event is expected exactly once, so setting
        /// a value equal to the current one must not raise it again.
        /// </summary>
        [Fact]
        public void ParamsModel_RaisesEachChangeEventOnARealChangeOnly()
        {
            ParamsModel model = new ParamsModel();
            int actionTypeChanges = 0, plannedActionChanges = 0, installDirectoryChanges = 0;
            model.ActionTypeChanged += (s, e) => actionTypeChanges++;
            model.PlannedActionChanged += (s, e) => plannedActionChanges++;
            model.InstallDirectoryChanged += (s, e) => installDirectoryChanges++;

            model.ActionType = InstallActionType.Repair;
            model.ActionType = InstallActionType.Repair;
            model.PlannedAction = LaunchAction.Uninstall;
            model.PlannedAction = LaunchAction.Uninstall;
            model.InstallDirectory = null;
            model.InstallDirectory = Constants.DefaultInstallDirectory;
            model.InstallDirectory = string.Copy(Constants.DefaultInstallDirectory);

            Assert.Equal(new[] { 1, 1, 1 }, new[] { actionTypeChanges, plannedActionChanges, installDirectoryChanges });
        }

        /// <summary>
        /// Hidden entries (third argument false) and checked visible ones must start, which shows
        /// as the shell recreating the two files. An unchecked visible entry and a hidden entry
        /// with null start info must start nothing and not throw. A hidden entry with a missing
        /// program must throw, proving hidden entries start without a tick.
        /// </summary>
        [Fact]
        public void RunApplication_StartsHiddenAndCheckedVisibleEntriesOnly()
        {
            // GetTempFileName creates the files; deleting them lets WaitFor see the started
            // processes make them again.
            string hidden = Path.GetTempFileName(), checkedVisible = Path.GetTempFileName();
            File.Delete(hidden);
            File.Delete(checkedVisible);
            ProcessStartInfo missing = new ProcessStartInfo("/nonexistent/program") { UseShellExecute = false };

            new RunApplicationViewModel(Touch(hidden), "hidden", false).Run();
            new RunApplicationViewModel(Touch(checkedVisible), "visible") { IsChecked = true }.Run();
            new RunApplicationViewModel(missing, "unchecked").Run();
            new RunApplicationViewModel(null, "no start info", false).Run();
            Assert.Throws<System.ComponentModel.Win32Exception>(() => new RunApplicationViewModel(missing, "hidden", false).Run());

            WaitFor(() => File.Exists(hidden) && File.Exists(checkedVisible));
            File.Delete(hidden);
            File.Delete(checkedVisible);
        }

        /// <summary>
        /// Runs touch through /bin/sh, so these tests need a system that has /bin/sh.
        /// </summary>
        private static ProcessStartInfo Touch(string path)
        {
            return new ProcessStartInfo("/bin/sh", "-c \"touch '" + path + "'\"") { UseShellExecute = false };
        }
    }
}
