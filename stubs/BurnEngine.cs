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
    }

    public class BurnPackage
    {
        public string Id;
        public PackageState State;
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

        public void Plan(LaunchAction action) { }
        public void Apply(IntPtr hwndParent) { }
        public void CloseSplashScreen() { }
        public int Elevate(IntPtr hwndParent) { return 0; }
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { return 0; }
        public void EvaluateCondition(string wzCondition, out bool pf) { pf = false; }
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) { return 0; }
        public void GetPackageCount(out int pcPackages) { pcPackages = Packages.Count; }
        public int GetVariableNumeric(string wzVariable, out long pllValue) { pllValue = 0; return 0; }
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) { return 0; }
        public int GetVariableVersion(string wzVariable, out long pqwValue) { pqwValue = 0; return 0; }
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { }
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { pnResult = 0; }
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { pnResult = 0; }
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { }
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { }
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { }
        public void SetVariableNumeric(string wzVariable, long llValue) { }
        public void SetVariableString(string wzVariable, IntPtr wzValue) { }
        public void SetVariableVersion(string wzVariable, long qwValue) { }
    }
}
