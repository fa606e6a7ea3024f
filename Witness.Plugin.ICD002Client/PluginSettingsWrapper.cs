/*
 * Holds the connection settings that ICD002Client reads and UISettings binds to. Each setter
 * returns early when the value is unchanged. Otherwise it stores the value and calls Notify with
 * NotifyPropertyChanged and a selector for that property, so bound controls see the update.
 */
using Witness.Framework.Common.Extensions;

namespace Witness.Plugin.ICD002Client
{
    public class PluginSettingsWrapper : DataWrapperBase
    {
        private string _ipAddress;
        private int _port;
        private int _heartbeatInterval;
        private bool _logHeartbeats;

        /// <summary>
        /// Defaults are host localhost, port 50003, a 10000 ms heartbeat period and heartbeat
        /// logging on. The interval field is assigned directly, so no change notification is raised
        /// for it.
        /// </summary>
        public PluginSettingsWrapper()
        {
            this.IPAddress = "localhost";
            this.Port = 50003;
            this._heartbeatInterval = 10000;
            this.LogHeartbeats = true;
        }

        public string IPAddress
        {
            get { return this._ipAddress; }
            set
            {
                if (this._ipAddress == value) return;

                this._ipAddress = value;
                this.Notify(this.NotifyPropertyChanged, p => p.IPAddress);
            }
        }

        public int Port
        {
            get { return this._port; }
            set
            {
                if (this._port == value) return;

                this._port = value;
                this.Notify(this.NotifyPropertyChanged, p => p.Port);
            }
        }

        public int HeartbeatInterval
        {
            get { return this._heartbeatInterval; }
            set
            {
                if (this._heartbeatInterval == value) return;

                this._heartbeatInterval = value;
                this.Notify(this.NotifyPropertyChanged, p => p.HeartbeatInterval);
            }
        }

        public bool LogHeartbeats
        {
            get { return this._logHeartbeats; }
            set
            {
                if (this._logHeartbeats == value) return;

                this._logHeartbeats = value;
                this.Notify(this.NotifyPropertyChanged, p => p.LogHeartbeats);
            }
        }
    }
}
