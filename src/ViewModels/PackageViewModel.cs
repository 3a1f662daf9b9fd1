/*
 * One bundle package: its id, also shown as its name, the state found at detect, its features in
 * detect order, and the check box that Configure planning turns into a Present or Absent request.
 * IsChecked starts false and raises a change on every set.
 */
using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WpfCommonInstaller.ViewModels
{
    public class PackageViewModel : ViewModel
    {
        private bool _isChecked;

        public PackageViewModel(string id)
        {
            Id = id;
            Name = id;
            Features = new List<FeatureViewModel>();
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public PackageState PackageState { get; set; }
        public List<FeatureViewModel> Features { get; private set; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
