/*
 * Holds the connection settings edited in the UISettings panel and read by ICD001Client. Each
 * setter ignores a value equal to the current one and otherwise stores it and raises
 * PropertyChanged through the Notify extension, passing a lambda that names the property, so the
 * bound controls refresh.
 */
using Witness.Framework.Common.Extensions;

namespace Witness.Plugin.ICD001Client
{
    public class PluginSettingsViewModel : DataViewModelBase
    {
        private string _ipAddress;
        private int _port;
        private NetworkProtocolType _protocolType;
        private int _heartbeatInterval;
        private bool _logHeartbeats;

        /// <summary>
        /// Defaults: localhost, port 10000, TCP, a heartbeat period of 10000 ms as used by the
        /// client's timer, and heartbeat logging on.
        /// </summary>
        public PluginSettingsViewModel()
        {
            IPAddress = "localhost";
            Port = 10000;
            ProtocolType = NetworkProtocolType.Tcp;
            _heartbeatInterval = 10000;
            LogHeartbeats = true;
        }

        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                // Skipping equal values keeps a binding that writes back an unchanged value from
                // raising another change event.
                if (_ipAddress == value)
                {
                    return;
                }
                _ipAddress = value;
                this.Notify(NotifyPropertyChanged, p => p.IPAddress);
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                if (_port == value)
                {
                    return;
                }
                _port = value;
                this.Notify(NotifyPropertyChanged, p => p.Port);
            }
        }

        public NetworkProtocolType ProtocolType
        {
            get { return _protocolType; }
            set
            {
                if (_protocolType == value)
                {
                    return;
                }
                _protocolType = value;
                this.Notify(NotifyPropertyChanged, p => p.ProtocolType);
            }
        }

        /// <summary>
        /// The client reads this only when heartbeats are switched on, so a change while they run
        /// applies from the next activation.
        /// </summary>
        public int HeartbeatInterval
        {
            get { return _heartbeatInterval; }
            set
            {
                if (_heartbeatInterval == value)
                {
                    return;
                }
                _heartbeatInterval = value;
                this.Notify(NotifyPropertyChanged, p => p.HeartbeatInterval);
            }
        }

        public bool LogHeartbeats
        {
            get { return _logHeartbeats; }
            set
            {
                if (_logHeartbeats == value)
                {
                    return;
                }
                _logHeartbeats = value;
                this.Notify(NotifyPropertyChanged, p => p.LogHeartbeats);
            }
        }
    }
}
