/*
 * Base for settings view models: NotifyPropertyChanged raises PropertyChanged with a property name
 * and does nothing while no handler is attached.
 */
using System.ComponentModel;


namespace Witness.Plugin.CAT10Client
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
