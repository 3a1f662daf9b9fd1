// Stand-in for Burn's native engine, which runs only on Windows. It holds the bundle's packages
// and features with their states and calls the BA back from its own thread, one request after
// another, as Burn's engine thread does. Members that nothing calls stay empty.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnStandIn
{
    public class BurnFeature
    {
        public string Id;
        public FeatureState State;
        public FeatureState Requested;
    }

    public class BurnPackage
    {
        public string Id;
        public PackageState State;
        public RequestState Requested;
        /// <summary>For tests: executing this package fails the apply.</summary>
        public bool Fails;
        public List<BurnFeature> Features = new List<BurnFeature>();
    }

    public class BurnEngine : IBootstrapperEngine
    {
        private readonly BlockingCollection<Action> _requests = new BlockingCollection<Action>();

        public BurnEngine()
        {
            new Thread(() => { foreach (Action request in _requests.GetConsumingEnumerable()) request(); }) { IsBackground = true }.Start();
        }

        public IBootstrapperApplication Application { get; set; }
        public List<BurnPackage> Packages = new List<BurnPackage>();
        public List<string> Messages = new List<string>();
        public ManualResetEvent Quitted = new ManualResetEvent(false);
        public int ExitCode;
        public LaunchAction PlannedAction;

        public void Detect(IntPtr hwndParent)
        {
            _requests.Add(() =>
            {
                Application.OnDetectBegin(Packages.Any(p => p.State == PackageState.Present), Packages.Count);
                foreach (BurnPackage package in Packages)
                {
                    Application.OnDetectPackageBegin(package.Id);
                    foreach (BurnFeature feature in package.Features)
                        Application.OnDetectMsiFeature(package.Id, feature.Id, feature.State);
                    Application.OnDetectPackageComplete(package.Id, 0, package.State);
                }
                Application.OnDetectComplete(0);
            });
        }

        public void Log(LogLevel level, string wzMessage)
        {
            lock (Messages) Messages.Add(wzMessage);
        }

        public void Quit(int dwExitCode)
        {
            ExitCode = dwExitCode;
            Quitted.Set();
        }

        public void Plan(LaunchAction action)
        {
            _requests.Add(() =>
            {
                PlannedAction = action;
                Application.OnPlanBegin(Packages.Count);
                foreach (BurnPackage package in Packages)
                {
                    RequestState requested = action == LaunchAction.Uninstall ? RequestState.Absent : action == LaunchAction.Repair ? RequestState.Repair : RequestState.Present;
                    Application.OnPlanPackageBegin(package.Id, ref requested);
                    package.Requested = requested;
                    foreach (BurnFeature feature in package.Features)
                    {
                        FeatureState featureRequested = action == LaunchAction.Uninstall ? FeatureState.Absent : action == LaunchAction.Repair ? feature.State : FeatureState.Local;
                        Application.OnPlanMsiFeature(package.Id, feature.Id, ref featureRequested);
                        feature.Requested = featureRequested;
                    }
                    Application.OnPlanPackageComplete(package.Id, 0, package.State, requested, ActionState.None, ActionState.None);
                }
                Application.OnPlanComplete(0);
            });
        }

        /// <summary>
        /// Apply runs only the execute callbacks, with no cache phase, and calls OnProgress once
        /// per changing package; Burn's engine caches packages before executing them.
        /// </summary>
        public void Apply(IntPtr hwndParent)
        {
            _requests.Add(() =>
            {
                Application.OnApplyBegin();
                List<BurnPackage> changing = Packages.Where(Changes).ToList();
                Application.OnExecuteBegin(changing.Count);
                int status = 0;
                foreach (BurnPackage package in changing)
                {
                    Application.OnExecutePackageBegin(package.Id, true);
                    Application.OnExecuteMsiMessage(package.Id, InstallMessage.ActionStart, 0, package.Requested + " " + package.Id, 0, new string[0], 0);
                    if (Application.OnProgress(100, 100 * (changing.IndexOf(package) + 1) / changing.Count) == Result.Cancel)
                        status = unchecked((int)0x80070642);
                    else if (package.Fails)
                        status = unchecked((int)0x80070643);
                    else
                    {
                        package.State = package.Requested == RequestState.Absent ? PackageState.Absent : PackageState.Present;
                        foreach (BurnFeature feature in package.Features)
                            feature.State = package.State == PackageState.Absent ? FeatureState.Absent : feature.Requested;
                    }
                    Application.OnExecutePackageComplete(package.Id, status, ApplyRestart.None, 0);
                    if (status != 0)
                        break;
                }
                Application.OnExecuteComplete(status);
                Application.OnApplyComplete(status, ApplyRestart.None);
            });
        }

        private static bool Changes(BurnPackage package)
        {
            switch (package.Requested)
            {
                case RequestState.Absent:
                    return package.State != PackageState.Absent;
                case RequestState.Present:
                    return package.State != PackageState.Present || package.Features.Any(f => f.Requested != f.State);
                case RequestState.Repair:
                    return package.State == PackageState.Present;
                default:
                    return false;
            }
        }

        public void CloseSplashScreen() { }
        /// <summary>
        /// Elevate does nothing and reports success; Burn's engine starts its elevated process
        /// here.
        /// </summary>
        public int Elevate(IntPtr hwndParent) { return 0; }
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { return 0; }
        /// <summary>
        /// EvaluateCondition always gives false, whatever the condition; Burn's engine evaluates it
        /// against its variables.
        /// </summary>
        public void EvaluateCondition(string wzCondition, out bool pf) { pf = false; }
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) { return 0; }
        public void GetPackageCount(out int pcPackages) { pcPackages = Packages.Count; }
        /// <summary>
        /// The numeric and version getters give 0 and the string getter writes nothing, whatever
        /// the variable; Burn's engine returns the variable's value.
        /// </summary>
        public int GetVariableNumeric(string wzVariable, out long pllValue) { pllValue = 0; return 0; }
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) { return 0; }
        public int GetVariableVersion(string wzVariable, out long pqwValue) { pqwValue = 0; return 0; }
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { }
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { pnResult = 0; }
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { pnResult = 0; }
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { }
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { }
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { }
        /// <summary>
        /// The variable setters store nothing, so a later get does not see the value; Burn's engine
        /// keeps it.
        /// </summary>
        public void SetVariableNumeric(string wzVariable, long llValue) { }
        public void SetVariableString(string wzVariable, IntPtr wzValue) { }
        public void SetVariableVersion(string wzVariable, long qwValue) { }
    }
}
