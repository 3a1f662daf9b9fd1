// Example host: Burn's part and no more. It builds the engine stand-in from the command line,
// creates the BA through BootstrapperApplicationFactory (which reads BurnHost.exe.config, a copy
// of src/BootstrapperCore.config), starts it and ends with the code given to Quit.
// Arguments: Package=PackageState for a package, Package/Feature=FeatureState for its features.
using System;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            BurnEngine engine = new BurnEngine();
            foreach (string arg in args)
            {
                string[] parts = arg.Split('=');
                string[] ids = parts[0].Split('/');
                if (ids.Length == 1)
                    engine.Packages.Add(new BurnPackage { Id = ids[0], State = (PackageState)Enum.Parse(typeof(PackageState), parts[1]) });
                else
                    engine.Packages.First(p => p.Id == ids[0]).Features.Add(new BurnFeature { Id = ids[1], State = (FeatureState)Enum.Parse(typeof(FeatureState), parts[1]) });
            }
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => PrintLog(engine);

            Command command = new Command();
            engine.Application = new BootstrapperApplicationFactory().Create(engine, ref command);
            engine.Application.OnStartup();
            engine.Quitted.WaitOne();
            PrintLog(engine);
            Environment.Exit(engine.ExitCode);
        }

        private static void PrintLog(BurnEngine engine)
        {
            lock (engine.Messages) engine.Messages.ForEach(Console.WriteLine);
        }
    }
}
