/*
 * Describes a program that may be started after setup, with a description, a check state and a
 * visibility flag. Run starts the process only when there is start information and the entry is
 * either checked or hidden. The bool visibility is exposed as a WPF Visibility for display.
 */
using System.Diagnostics;
using System.Windows;

namespace WpfCommonInstaller.ViewModels
{
    public class RunApplicationViewModel : ViewModel
    {
        private ProcessStartInfo _startInfo;
        private string _description;
        private bool _isChecked;
        /// <summary>
        /// True by default; only the three-argument constructor can start it hidden.
        /// </summary>
        private bool _visibility = true;

        public RunApplicationViewModel(ProcessStartInfo info, string description)
        {
            _startInfo = info;
            _description = description;
        }

        public RunApplicationViewModel(ProcessStartInfo info, string description, bool visible)
        {
            _startInfo = info;
            _description = description;
            _visibility = visible;
        }

        public ProcessStartInfo StartInfo
        {
            get
            {
                return _startInfo;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Maps the bool to Visible or Hidden, never Collapsed. Setting any value other than
        /// Visible, Collapsed included, stores false.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility ? Visibility.Visible : Visibility.Hidden;
            }
            set
            {
                _visibility = value == Visibility.Visible;
                OnPropertyChanged("Visibility");
            }
        }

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

        public void Run()
        {
            // For example, a visible and unchecked entry is skipped, while a hidden and unchecked
            // one starts anyway; a null StartInfo never starts.
            if (_startInfo == null || (!_isChecked && _visibility))
            {
                return;
            }

            Process.Start(_startInfo);
        }
    }
}
