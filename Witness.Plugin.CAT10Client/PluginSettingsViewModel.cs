/*
 * Holds the address, port and SIC that the client reads. Each setter raises PropertyChanged
 * through the base class only when the value actually changes, so bound text boxes stay in step.
 */
using System.Linq.Expressions;
using Witness.Framework.Common.Extensions;


namespace Witness.Plugin.CAT10Client
{
    public class PluginSettingsViewModel : DataViewModelBase
    {
        private string _ipAddress;
        private int _port;
        private int _sic;

        public PluginSettingsViewModel()
        {
            // IPAddress and Port notify here because they differ from the field defaults; Sic = 0
            // equals the field's initial value and raises nothing.
            IPAddress = "239.192.86.0";
            Port = 8600;
            Sic = 0;
        }

        public string IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                // Equal values are ignored, so writing back the same text raises no event.
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    this.Notify(NotifyPropertyChanged, p => p.IPAddress);
                }
            }
        }

        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    this.Notify(NotifyPropertyChanged, p => p.Port);
                }
            }
        }

        public int Sic
        {
            get
            {
                return _sic;
            }
            set
            {
                if (_sic != value)
                {
                    _sic = value;
                    this.Notify(NotifyPropertyChanged, p => p.Sic);
                }
            }
        }
    }
}
