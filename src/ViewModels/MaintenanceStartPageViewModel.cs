/*
 * Lets the user choose between uninstalling, repairing or reconfiguring an installed bundle. The
 * constructor wires four commands and pre-checks packages and features from their detected state.
 * Uninstall and Repair record the action type, subscribe a one-shot PlanComplete handler and ask
 * the engine to plan. That handler moves to the progress page on success, or to the end page on
 * failure. Configure records its action type and goes straight to the features page without
 * planning.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.Infrastructure;
using WpfCommonInstaller.Interfaces;


namespace WpfCommonInstaller.ViewModels
{
    public class MaintenanceStartPageViewModel : PageViewModel
    {
        public MaintenanceStartPageViewModel(IShell shell)
            : base(shell)
        {
            shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "MaintenanceStartPageViewModel created");
            UninstallCommand = new RelayCommand(Uninstall);
            RepairCommand = new RelayCommand(Repair);
            ConfigureCommand = new RelayCommand(Configure);
            ExitCommand = new RelayCommand(OnExitCommandExecute);

            // Runs after the commands are created, so the check boxes start out showing what is
            // currently installed.
            SelectItems();
        }

        /// <summary>
        /// A package is checked only when it is detected as Present, and a feature only when it is
        /// detected as Local; a feature detected Absent starts unchecked. The package whose Id
        /// equals Constants.JavaInstallerIdentifier keeps its existing IsChecked value, and its
        /// features are not touched.
        /// </summary>
        private void SelectItems()
        {
            foreach (PackageViewModel package in Shell.Bootstrapper.ParamsModel.Packages)
            {
                if (package.Id != Constants.JavaInstallerIdentifier)
                {
                    package.IsChecked = package.PackageState == PackageState.Present;

                    foreach (FeatureViewModel feature in package.Features)
                    {
                        feature.IsChecked = feature.FeatureDetectedState == FeatureState.Local;
                    }
                }
            }
        }

        public RelayCommand UninstallCommand { get; private set; }
        public RelayCommand RepairCommand { get; private set; }
        public RelayCommand ConfigureCommand { get; private set; }

        private void Uninstall(object o)
        {
            Shell.Bootstrapper.ParamsModel.ActionType = InstallActionType.Uninstall;

            Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "Uninstall Selected");
            // The handler is subscribed before Plan is called, so the completion event is not
            // missed.
            Shell.Bootstrapper.PlanComplete += OnBootstrapperPlanComplete;
            Shell.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);            
        }

        private void OnBootstrapperPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // The handler removes itself first, so a later plan started elsewhere does not trigger
            // this navigation again.
            Shell.Bootstrapper.PlanComplete -= OnBootstrapperPlanComplete;
            // A failed plan is not applied: it ends on EndPage with Failure.
            if (e.Status < 0)
                Shell.Bootstrapper.ActionResult = ActionResult.Failure;
            // A negative status means failure. For example, status 0 leads to ProgressPage, whose
            // constructor applies the plan.
            Shell.Navigate(e.Status >= 0 ? Pages.ProgressPage : Pages.EndPage);
        }

        private void Repair(object o)
        {
            Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "Repair Selected");
            Shell.Bootstrapper.ParamsModel.ActionType = InstallActionType.Repair;
            Shell.Bootstrapper.PlanComplete += OnBootstrapperPlanComplete;
            Shell.Bootstrapper.Engine.Plan(LaunchAction.Repair);
        }
        
        private void Configure(object o)
        {
            Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "Configure Selected");
            // Unlike Uninstall and Repair, nothing is planned here; only the action type is stored
            // before navigating.
            Shell.Bootstrapper.ParamsModel.ActionType = InstallActionType.Configure;
            Shell.Navigate(Pages.FeaturesPage);
        }

        public RelayCommand ExitCommand { get; private set; }

        private void OnExitCommandExecute(object o)
        {
            Shell.Exit();
        }
    }
}
