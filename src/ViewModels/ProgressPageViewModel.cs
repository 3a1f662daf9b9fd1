/*
 * Runs the engine's apply step and reports its progress. The constructor picks a status text from
 * the action type, subscribes eight engine events and then calls Apply, so this page is meant to
 * be opened after a successful plan. Progress events update two percentages and pass the user's
 * cancel request back to the engine. Package-begin events show the name of the current package,
 * and files-in-use events ask the user whether to continue. ApplyComplete unsubscribes every
 * handler, records the ActionResult, adds or removes per-package registry keys under the current
 * user, and navigates to EndPage.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.Infrastructure;
using WpfCommonInstaller.Interfaces;

namespace WpfCommonInstaller.ViewModels
{
    public class ProgressPageViewModel : PageViewModel
    {
        /// <summary>
        /// Holds the same object as Shell.Bootstrapper; the logging handlers use it.
        /// </summary>
        private readonly BootstrapperApplication _bootstrapper;
        private string _currentlyProcessingPackageName;
        private int _currentComponentProgressPercentage;
        private int _overallProgressPercentage;
        private bool _isCancelled;

        private string _operationText;

        public ProgressPageViewModel(IShell shell)
            : base(shell)
        {          
            CancelCommand = new RelayCommand(Cancel);
            _bootstrapper = shell.Bootstrapper;
            shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "ProgressPage Open, Action= " + Shell.Bootstrapper.ParamsModel.ActionType);
            // Repair and Configure leave OperationText null. Any value not listed throws, so
            // construction stops before any event is subscribed or Apply is called.
            switch (Shell.Bootstrapper.ParamsModel.ActionType)
            {
                case InstallActionType.Automatic:
                    OperationText = "Установка Dual Connector в автоматическом режиме";
                    break;
                case InstallActionType.Ikr:
                    OperationText = "Установка выбранного коннектора и инструментов";
                    break;
                case InstallActionType.Custom:
                    OperationText = "Установка выбранного коннектора и инструментов";
                    break;
                case InstallActionType.Uninstall:
                    OperationText = "Удаление коннекторов из системы";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case InstallActionType.Repair:
                case InstallActionType.Configure:
                    break;
            }

            // Every subscription is made before Apply starts, so no event from the run is missed;
            // all eight are removed again in OnBootstrapperApplyComplete.
            Shell.Bootstrapper.ExecuteMsiMessage += OnBootstrapperExecuteMsiMessage;
            Shell.Bootstrapper.Progress += OnBootstrapperProgress;
            Shell.Bootstrapper.ExecuteComplete += OnBootstrapperExecuteComplete;
            Shell.Bootstrapper.ExecuteFilesInUse += OnBootstrapperExecuteFilesInUse;
            Shell.Bootstrapper.ExecutePackageBegin += OnBootstrapperExecutePackageBegin;
            Shell.Bootstrapper.ExecutePackageComplete += OnBootstrapperExecutePackageComplete;
            Shell.Bootstrapper.ApplyComplete += OnBootstrapperApplyComplete;
            Shell.Bootstrapper.ApplyBegin += OnBootstrapperApplyBegin;
            // Passes no parent window handle to the engine.
            Shell.Bootstrapper.Engine.Apply(IntPtr.Zero);
        }

        public string CurrentlyProcessingPackageName
        {
            get
            {
                return _currentlyProcessingPackageName;
            }
            set
            {
                _currentlyProcessingPackageName = value;
                OnPropertyChanged("CurrentlyProcessingPackageName");
            }
        }

        private void OnBootstrapperApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            _bootstrapper.Engine.Log(LogLevel.Verbose, "Apply Complete");
            
            // Removing all eight handlers, including this one, means this view model no longer
            // reacts if a later apply is run.
            Shell.Bootstrapper.ExecuteMsiMessage -= OnBootstrapperExecuteMsiMessage;
            Shell.Bootstrapper.Progress -= OnBootstrapperProgress;
            Shell.Bootstrapper.ExecuteComplete -= OnBootstrapperExecuteComplete;
            Shell.Bootstrapper.ExecuteFilesInUse -= OnBootstrapperExecuteFilesInUse;
            Shell.Bootstrapper.ExecutePackageBegin -= OnBootstrapperExecutePackageBegin;
            Shell.Bootstrapper.ExecutePackageComplete -= OnBootstrapperExecutePackageComplete;
            Shell.Bootstrapper.ApplyComplete -= OnBootstrapperApplyComplete;
            Shell.Bootstrapper.ApplyBegin -= OnBootstrapperApplyBegin;

            // A cancel takes priority over the status, so a cancelled run records UserExit even
            // when e.Status is non-negative.
            if (IsCancelled)
            {
                Shell.Bootstrapper.ActionResult = ActionResult.UserExit;
            }
            else
            {
                // For example, status 0 gives Success and any negative status gives Failure.
                Shell.Bootstrapper.ActionResult = e.Status >= 0 ? ActionResult.Success : ActionResult.Failure;
            }
            
            // This registry step runs only after a successful apply, so a failed or cancelled
            // apply leaves these keys as they were.
            if (Shell.Bootstrapper.ActionResult == ActionResult.Success && Shell.Bootstrapper.ParamsModel.ActionType == InstallActionType.Uninstall)
            {
                try
                {
                    // Every listed package has its subkey deleted, whether checked or not;
                    // OpenSubKey returns null when the key is absent, so missing keys are skipped.
                    // The try surrounds the whole loop, so one failure stops the remaining
                    // deletions and is only logged.
                    foreach (PackageViewModel package in Shell.Bootstrapper.ParamsModel.Packages)
                    {
                        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\LANLARA\" + package.Id, true))
                            if (key != null)
                                Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(@"Software\LANLARA\" + package.Id);
                    }    
                }
                catch (Exception ex)
                {
                    Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "FAILED delete connector registration" + ex);
                }
                
            }
            else if (Shell.Bootstrapper.ActionResult == ActionResult.Success && Shell.Bootstrapper.ParamsModel.Packages.Any(c => c.IsChecked))
            {
                // Only the first checked package gets a key; with none checked, none is registered.
                PackageViewModel installedPackage = Shell.Bootstrapper.ParamsModel.Packages.First(c => c.IsChecked);
                Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "Register connector " + installedPackage.Id);
                try
                {
                    // The key is created only when it is absent. The key returned by CreateSubKey
                    // is disposed at once, because only its existence matters.
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\LANLARA\" + installedPackage.Id, true))
                        if (key == null)
                            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\LANLARA\" + installedPackage.Id).Dispose();
                }
                catch (Exception ex)
                {
                    Shell.Bootstrapper.Engine.Log(LogLevel.Verbose,"FAILED Register connector " + installedPackage.Id + ex);
                }
            }

            // Every outcome ends on EndPage: success, failure or cancel.
            Shell.Navigate(Pages.EndPage);
        }

        public string OperationText
        {
            get
            {
                return _operationText;
            }
            set
            {
                _operationText = value;
                OnPropertyChanged("OperationText");
            }
        }

        /// <summary>
        /// Subscribed and removed together with the other handlers, but takes no action.
        /// </summary>
        private void OnBootstrapperExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            
        }

        /// <summary>
        /// Subscribed and removed together with the other handlers, but takes no action.
        /// </summary>
        private void OnBootstrapperExecuteComplete(object sender, ExecuteCompleteEventArgs e)
        {
           
        }

        private void OnBootstrapperExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            // Matches the engine's package id against the view model list; an id not in the list
            // shows an empty name.
            PackageViewModel installedPkgViewModel = Shell.Bootstrapper.ParamsModel.Packages.FirstOrDefault(pkg => pkg.Id == e.PackageId);
            CurrentlyProcessingPackageName = installedPkgViewModel == null ? string.Empty : installedPkgViewModel.Name;
        }

        private void OnBootstrapperExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            // The header ends with '\n', then AppendLine adds one " - path" line per file.
            StringBuilder filesInUse = new StringBuilder("The following files are in use. Please close the applications that are using them." + '\n');
            foreach (string file in e.Files)
            {
                filesInUse.AppendLine(" - " + file);
            }
            MessageBoxResult result = MessageBox.Show(filesInUse.ToString(), "Files In Use", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
            // Any answer other than OK, such as Cancel or closing the box, sets Result.Cancel on
            // the event; OK leaves the default result.
            if (result != MessageBoxResult.OK) e.Result = Result.Cancel;
        }

        private void OnBootstrapperProgress(object sender, ProgressEventArgs e)
        {
            // Cancel only sets IsCancelled, so the run keeps going until the next progress event,
            // where the cancel is passed to the engine.
            CurrentComponentProgressPercentage = e.ProgressPercentage;
            OverallProgressPercentage = e.OverallPercentage;
            if (IsCancelled) e.Result = Result.Cancel;
        }

        public int OverallProgressPercentage
        {
            get
            {
                return _overallProgressPercentage;
            }
            set
            {
                _overallProgressPercentage = value;
                OnPropertyChanged("OverallProgressPercentage");
            }
        }

        public int CurrentComponentProgressPercentage
        {
            get
            {
                return _currentComponentProgressPercentage;
            }
            set
            {
                _currentComponentProgressPercentage = value;
                OnPropertyChanged("CurrentComponentProgressPercentage");
            }
        }

        private void OnBootstrapperExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // Every MSI message is written to the engine log at Verbose level, without any
            // filtering.
            _bootstrapper.Engine.Log(LogLevel.Verbose, e.Message);
        }

        private void OnBootstrapperApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            _bootstrapper.Engine.Log(LogLevel.Verbose, "Apply Begin");
        }

        /// <summary>
        /// Read both by the progress handler and by the apply-complete handler, where it decides
        /// the UserExit result.
        /// </summary>
        public bool IsCancelled
        {
            get
            {
                return _isCancelled;
            }
            set
            {
                _isCancelled = value;
                OnPropertyChanged("IsCancelled");
            }
        }

        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Only sets the flag. OnBootstrapperProgress turns it into an engine cancel.
        /// </summary>
        private void Cancel(object o)
        {
            Shell.Bootstrapper.Engine.Log(LogLevel.Verbose, "User Cancel Install");
            IsCancelled = true;
        }
    }
}
