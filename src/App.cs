/*
 * Defines shared identifier strings and default install folder names, a parameter model for the
 * installer UI, and the WPF application class that carries the bootstrapper object. ParamsModel
 * holds the chosen action type, the WiX launch action and the install directory, and raises a
 * separate change event for each only when a new value differs. Packages starts empty for callers
 * to fill.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WpfCommonInstaller.Enums;
using WpfCommonInstaller.ViewModels;
using WpfCommonInstaller.Views;

namespace WpfCommonInstaller
{
    public class Constants
    {
        public const string DualConnectorIdentifier = "DualConnector";
        public const string DualConnector20Identifier = "DualConnector_2.0";
        public const string JavaInstallerIdentifier = "JavaInstaller";
        public const string SmartConnectorIdentifier = "SmartConnector";
        public const string SmartConnector1316Identifier = "SmartConnector1316";
        /// <summary>
        /// Both default folders are relative paths with no drive or root, written with Windows
        /// backslash separators.
        /// </summary>
        public const string DefaultInstallDirectory = @"LANLARA\DualConnector";
        public const string DefaultInstallDirectory20 = @"LANLARA\DualConnector 2.0";
        public const string EngineInstallFolderVariable = "InstallDir";
        public const string SmartConnectorPlus = "SmartConnectorPlus";
        public const string DCProxy = "DualConnectorFeature";
        public const string DualConnector2IKRName = "DUALConnector 2.";
    }

    public class ParamsModel
    {
        private InstallActionType _actionType;
        private Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction _plannedAction;
        private string _installDirectory;
        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers never throws
        /// a null reference.
        /// </summary>
        public event EventHandler ActionTypeChanged = (a, c) => { };
        public event EventHandler PlannedActionChanged = (a, c) => { };
        public event EventHandler InstallDirectoryChanged = (a, c) => { };

        public ParamsModel()
        {
            Packages = new List<PackageViewModel>();
        }

        /// <summary>
        /// The list is created once in the constructor; outside code can change its items but not
        /// replace it.
        /// </summary>
        public List<PackageViewModel> Packages { get; private set; }

        public InstallActionType ActionType
        {
            get { return _actionType; }
            set
            {
                // Setting the current value again returns here, so listeners hear nothing;
                // assigning the same action twice raises ActionTypeChanged once.
                if (_actionType == value)
                    return;
                _actionType = value;
                ActionTypeChanged(this, EventArgs.Empty);
            }
        }

        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction PlannedAction
        {
            get { return _plannedAction; }
            set
            {
                if (_plannedAction == value)
                    return;
                _plannedAction = value;
                PlannedActionChanged(this, EventArgs.Empty);
            }
        }

        public string InstallDirectory
        {
            get { return _installDirectory; }
            set
            {
                // String equality here is ordinal and case-sensitive, so "C:\A" replacing "c:\a"
                // still raises InstallDirectoryChanged.
                if (_installDirectory == value)
                    return;
                _installDirectory = value;
                InstallDirectoryChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Unlike ParamsModel properties, assigning this raises no change notification.
        /// </summary>
        public CustomBootstrapperApplication Bootstrapper { get; set; }
    }
}
