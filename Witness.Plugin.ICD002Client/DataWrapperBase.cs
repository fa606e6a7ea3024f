/*
 * Supplies INotifyPropertyChanged to subclasses. They call NotifyPropertyChanged with a property
 * name, which raises PropertyChanged only when a handler is attached.
 */
using System.ComponentModel;

namespace Witness.Plugin.ICD002Client
{
    public abstract class DataWrapperBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
