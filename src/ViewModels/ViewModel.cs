/*
 * Base for change notification; PropertyChanged starts with an empty handler, so raising it needs
 * no null check.
 */
using System.ComponentModel;

namespace WpfCommonInstaller.ViewModels
{
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = (a, c) => { };

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
