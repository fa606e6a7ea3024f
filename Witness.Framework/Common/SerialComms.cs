using System.IO.Ports;

namespace Witness.Framework.Common
{
    /// <summary>
    /// The serial port that a SerialInterface drives.
    /// </summary>
    public class SerialComms : SerialPort
    {
        public SerialComms(string portName, int baud) : base(portName, baud)
        {
        }
    }
}
