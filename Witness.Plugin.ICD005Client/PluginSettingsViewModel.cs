/*
 * Holds the serial port name and baud rate, defaulting to COM1 at 9600, and supplies the choices
 * shown in the settings drop-downs.
 */
using System.IO.Ports;
using Witness.Framework.Common.Extensions;

namespace Witness.Plugin.ICD005Client
{
    public class PluginSettingsViewModel : DataViewModelBase
    {
        string _comPort;
        int _baud;

        public PluginSettingsViewModel()
        {
            COMPort = "COM1";
            Baud = 9600;
        }

        public string COMPort
        {
            get { return _comPort; }
            set
            {
                // Notifying only on a real change stops bound controls from re-raising updates for
                // the same value.
                if (_comPort != value)
                {
                    _comPort = value;
                    this.Notify(NotifyPropertyChanged, p => p.COMPort);
                }
            }
        }

        public int Baud
        {
            get { return _baud; }
            set
            {
                if (_baud != value)
                {
                    _baud = value;
                    this.Notify(NotifyPropertyChanged, p => p.Baud);
                }
            }
        }

        /// <summary>
        /// Queried on every read, so the list reflects the ports present at that moment.
        /// </summary>
        public string[] COMPorts { get { return SerialPort.GetPortNames(); } }
        public int[] BaudRates { get { return new[] { 2400, 4800, 9600 }; } }
    }
}
