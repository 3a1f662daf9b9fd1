/*
 * Pages the shell shows; Navigate builds a fresh view model for each.
 */
namespace WpfCommonInstaller.Enums
{
    public enum Pages
    {
        MaintenanceStartPage,
        FeaturesPage,
        ProgressPage,
        EndPage
    }
}
