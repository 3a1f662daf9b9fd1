using System.Linq;
using System.Windows;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.ViewModels;

[assembly: BootstrapperApplication(typeof(CustomBootstrapperApplication))]

namespace WpfCommonInstaller
{
    /// <summary>
    /// The class Burn creates. Detect and plan callbacks are handled here, so they run without the
    /// window; Run only starts the WPF App.
    /// </summary>
    public class CustomBootstrapperApplication : BootstrapperApplication
    {
        public CustomBootstrapperApplication()
        {
            ParamsModel = new ParamsModel();
        }

        public ParamsModel ParamsModel { get; private set; }

        public ActionResult ActionResult { get; set; }

        protected override void Run()
        {
            Engine.Log(LogLevel.Verbose, "Launching WpfCommonInstaller UX");
            RunApp();
        }

        /// <summary>
        /// The only part of the BA that touches WPF.
        /// </summary>
        private void RunApp()
        {
            // Burn's host has no managed entry assembly, so App.xaml's StartupUri is resolved here.
            Application.ResourceAssembly = typeof(App).Assembly;
            App app = new App { Bootstrapper = this };
            app.InitializeComponent();
            app.Run();
        }

        private PackageViewModel FindPackage(string id)
        {
            return ParamsModel.Packages.First(package => package.Id == id);
        }

        protected override void OnDetectPackageBegin(DetectPackageBeginEventArgs args)
        {
            ParamsModel.Packages.Add(new PackageViewModel(args.PackageId));
            base.OnDetectPackageBegin(args);
        }

        protected override void OnDetectMsiFeature(DetectMsiFeatureEventArgs args)
        {
            FindPackage(args.PackageId).Features.Add(new FeatureViewModel(args.FeatureId, args.State));
            base.OnDetectMsiFeature(args);
        }

        protected override void OnDetectPackageComplete(DetectPackageCompleteEventArgs args)
        {
            FindPackage(args.PackageId).PackageState = args.State;
            base.OnDetectPackageComplete(args);
        }

        /// <summary>
        /// Configure requests what is checked and removes the rest; other actions keep the
        /// engine's requested states.
        /// </summary>
        protected override void OnPlanPackageBegin(PlanPackageBeginEventArgs args)
        {
            if (ParamsModel.ActionType == InstallActionType.Configure)
                args.State = FindPackage(args.PackageId).IsChecked ? RequestState.Present : RequestState.Absent;
            base.OnPlanPackageBegin(args);
        }

        protected override void OnPlanMsiFeature(PlanMsiFeatureEventArgs args)
        {
            if (ParamsModel.ActionType == InstallActionType.Configure)
                args.State = FindPackage(args.PackageId).Features.First(feature => feature.Id == args.FeatureId).IsChecked ? FeatureState.Local : FeatureState.Absent;
            base.OnPlanMsiFeature(args);
        }
    }
}
