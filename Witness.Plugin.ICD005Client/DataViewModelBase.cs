/*
 * Base for settings objects that raise PropertyChanged so data bindings track their values.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Witness.Framework.Common.Extensions;

namespace Witness.Plugin.ICD005Client
{
    public abstract class DataViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            // Copying the handler first keeps a concurrent unsubscribe from nulling it mid-call.
            var pch = PropertyChanged;
            if (pch != null)
                pch(this, new PropertyChangedEventArgs(name));
        }
    }
}
