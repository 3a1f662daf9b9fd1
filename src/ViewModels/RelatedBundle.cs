/*
 * Holds the version and product code of a related bundle, together with its related operation.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WpfCommonInstaller.ViewModels
{
    public class RelatedBundle
    {
        public Version Version { get; set; }
        public string ProductCode { get; set; }
        public RelatedOperation RelatedOperation { get; set; }
    }
}
