/*
 * Base for the settings view model: raises PropertyChanged with a given property name, and does
 * nothing when no handler is subscribed.
 */
using System.ComponentModel;

namespace Witness.Plugin.ICD001Client
{
    public abstract class DataViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
