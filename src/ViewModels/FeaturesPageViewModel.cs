/*
 * Lets the user tick packages and features, then asks the engine to plan and moves to the progress
 * page if planning succeeds, or to the end page if it fails. The plan is always Install; the ticks
 * shape it only through the bootstrapper's Configure handlers, which read this same shared package
 * list while the engine plans.
 */
using System.Collections.Generic;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.Infrastructure;
using WpfCommonInstaller.Interfaces;

namespace WpfCommonInstaller.ViewModels
{
    /// <summary>
    /// Configure chooses packages and features here; the plan then follows the checks.
    /// </summary>
    public class FeaturesPageViewModel : PageViewModel
    {
        public FeaturesPageViewModel(IShell shell)
            : base(shell)
        {
            InstallCommand = new RelayCommand(Install);
        }

        public List<PackageViewModel> Packages
        {
            // The bootstrapper's own list, not a copy, so a tick set through the page is what
            // OnPlanPackageBegin and OnPlanMsiFeature read.
            get { return Shell.Bootstrapper.ParamsModel.Packages; }
        }

        public RelayCommand InstallCommand { get; private set; }

        private void Install(object o)
        {
            Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "Install Selected");
            // Subscribed before Plan is called, since the engine answers on its own thread and may
            // finish before Plan returns; the handler unsubscribes itself, so each click handles
            // exactly one plan.
            Shell.Bootstrapper.PlanComplete += OnBootstrapperPlanComplete;
            Shell.Bootstrapper.Engine.Plan(LaunchAction.Install);
        }

        private void OnBootstrapperPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // Removed first so a later plan started elsewhere does not navigate from this page.
            Shell.Bootstrapper.PlanComplete -= OnBootstrapperPlanComplete;
            // A failed plan is not applied: it ends on EndPage with Failure.
            if (e.Status < 0)
                Shell.Bootstrapper.ActionResult = ActionResult.Failure;
            Shell.Navigate(e.Status >= 0 ? Pages.ProgressPage : Pages.EndPage);
        }
    }
}
