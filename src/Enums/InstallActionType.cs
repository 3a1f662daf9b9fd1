/*
 * Action kinds; under Configure, planning follows the checked packages and features.
 */
namespace WpfCommonInstaller.Enums
{
    public enum InstallActionType
    {
        Automatic,
        Ikr,
        Custom,
        Uninstall,
        Repair,
        Configure
    }
}
