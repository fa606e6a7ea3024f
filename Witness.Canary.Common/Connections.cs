using System;
using System.Text;
using System.Threading;
using Witness.Framework.Common;
using Witness.Framework.Common.Events;

namespace Witness.Canary.Common.Connections
{
    public interface ISerialInterface
    {
        /// <summary>Each message received, ending in its '$'.</summary>
        event EventHandler<OnTextEventArgs> NewMessage;
        event EventHandler<OnExceptionEventArgs> OnIOError;
        bool Connect();
        void Disconnect();
        bool SendMessage(string text);
    }

    /// <summary>
    /// Text messages over a serial port, each ending in '$'. The port is read on a thread of its
    /// own, as Mono raises no DataReceived.
    /// </summary>
    public class SerialInterface : ISerialInterface
    {
        private const char MessageEnd = '$';
        private readonly SerialComms _port;
        private volatile bool _reading;
        private Thread _reader;

        public SerialInterface(SerialComms port)
        {
            _port = port;
        }

        public event EventHandler<OnTextEventArgs> NewMessage;
        public event EventHandler<OnExceptionEventArgs> OnIOError;

        public bool Connect()
        {
            try
            {
                _port.ReadTimeout = 500;
                _port.Open();
            }
            catch (Exception ex)
            {
                RaiseIOError(ex);
                return false;
            }
            _reading = true;
            _reader = new Thread(ReadPort) { IsBackground = true, Name = "ReadSerialData" };
            _reader.Start();
            return true;
        }

        public void Disconnect()
        {
            _reading = false;
            // The reader ends (within ReadTimeout) before the port closes, so it never reads from a
            // descriptor that the next port has been given.
            _reader?.Join();
            try
            {
                if (_port.IsOpen) _port.Close();
            }
            catch (Exception ex)
            {
                RaiseIOError(ex);
            }
        }

        public bool SendMessage(string text)
        {
            try
            {
                _port.Write(text);
                return true;
            }
            catch (Exception ex)
            {
                RaiseIOError(ex);
                return false;
            }
        }

        private void ReadPort()
        {
            var received = new StringBuilder();
            var bytes = new byte[256];
            while (_reading)
            {
                try
                {
                    // Mono's Read(char[]) waits to fill the whole buffer and drops what it read when
                    // it times out; the stream gives what has arrived.
                    var count = _port.BaseStream.Read(bytes, 0, bytes.Length);
                    received.Append(_port.Encoding.GetString(bytes, 0, count));
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    // Closing the port in Disconnect ends a waiting read; that is not an error.
                    if (_reading) RaiseIOError(ex);
                    break;
                }

                int end;
                while ((end = received.ToString().IndexOf(MessageEnd)) >= 0)
                {
                    var message = received.ToString(0, end + 1);
                    received.Remove(0, end + 1);
                    NewMessage?.Invoke(this, new OnTextEventArgs(message));
                }
            }
        }

        private void RaiseIOError(Exception ex)
        {
            OnIOError?.Invoke(this, new OnExceptionEventArgs(ex.Message));
        }
    }
}
