/*
 * One MSI feature as detected, with the check box the features page binds to; under Configure,
 * plan reads only IsChecked, not the detected state, to request Local or Absent. IsChecked starts
 * false and raises a change on every set, even an unchanged one.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WpfCommonInstaller.ViewModels
{
    public class FeatureViewModel : ViewModel
    {
        private bool _isChecked;

        public FeatureViewModel(string id, FeatureState detectedState)
        {
            Id = id;
            FeatureDetectedState = detectedState;
        }

        public string Id { get; private set; }
        public FeatureState FeatureDetectedState { get; private set; }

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
