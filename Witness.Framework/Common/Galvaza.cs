using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Witness.Framework.Common.Interfaces;
using Witness.Framework.Core.Network.TcpNetworkData;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;
using Witness.Framework.Interfaces.Network;

namespace Witness.Framework.Common.Galvaza
{
    /// <summary>
    /// A threading timer whose ticks call the current Callback, so the callback can be replaced
    /// after creation.
    /// </summary>
    public class GalvazaTimer : ITimer
    {
        /// <summary>
        /// Kept in a field so the timer stays reachable and keeps ticking while this object lives.
        /// </summary>
        private readonly Timer _timer;

        public GalvazaTimer(TimerCallback callback, object state, int dueTime, int period)
        {
            Callback = callback;
            // The lambda reads Callback on each tick, so a later assignment takes effect. A null
            // Callback makes ticks do nothing.
            _timer = new Timer(s => Callback?.Invoke(s), state, dueTime, period);
        }

        public TimerCallback Callback { get; set; }

        /// <summary>
        /// Same units as Timer.Change: milliseconds, and Timeout.Infinite (-1) stops the timer.
        /// </summary>
        public void Change(int dueTime, int period)
        {
            _timer.Change(dueTime, period);
        }
    }

    /// <summary>
    /// Reads the system clock in UTC.
    /// </summary>
    public class GalvazaClock : IClock
    {
        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }
    }

    /// <summary>
    /// Receives every datagram that reaches InterfaceIpAddress:Port and sends to IpAddress:Port.
    /// The socket shares its port with others on the machine and may send to broadcast addresses;
    /// a multicast IpAddress is joined.
    /// </summary>
    public class UDPClientServer : IUDPClientServer
    {
        private UdpClient _client;
        private IPEndPoint _remote;
        /// <summary>
        /// Volatile because Stop clears it on one thread and the receive thread must see the
        /// change.
        /// </summary>
        private volatile bool _isRunning;

        public event EventHandler<UDPClientReadDataEventArgs> OnNewData;
        public event EventHandler<OnTextMessageEventArgs> OnReportMessage;

        public string IpAddress { get; set; }
        public string InterfaceIpAddress { get; set; }
        public int Port { get; set; }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public void Start()
        {
            // A second Start while running does nothing.
            if (_isRunning) return;
            try
            {
                _remote = new IPEndPoint(IPAddress.Parse(IpAddress), Port);
                _client = new UdpClient();
                // ReuseAddress has to be set before Bind to share a port that another socket
                // already holds.
                _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _client.EnableBroadcast = true;
                // Parse throws on a null or malformed address. The catch below handles it.
                _client.Client.Bind(new IPEndPoint(IPAddress.Parse(InterfaceIpAddress), Port));
                // 224.0.0.0 to 239.255.255.255 are multicast groups.
                if (_remote.AddressFamily == AddressFamily.InterNetwork && (_remote.Address.GetAddressBytes()[0] & 0xF0) == 0xE0)
                {
                    _client.JoinMulticastGroup(_remote.Address);
                }
                // Set before the thread starts, because the receive loop exits at once while this
                // is false.
                _isRunning = true;
                // The thread is handed this socket and ends once Stop or a restart replaces
                // _client. It is a background thread, so it does not keep the process alive.
                new Thread(Receive) { IsBackground = true, Name = "ReadUdpData" }.Start(_client);
            }
            catch (Exception ex)
            {
                // Setup errors are reported, not thrown, and the half-made socket is closed.
                Report(string.Format("Starting UDP on port {0} failed: {1}", Port, ex.Message), LogLevel.Error);
                if (_client != null) _client.Close();
                _client = null;
            }
        }

        public void Stop()
        {
            // Cleared before closing, so the receive loop treats the close as a stop rather than
            // an error.
            _isRunning = false;
            if (_client != null) _client.Close();
            _client = null;
        }

        public void SendData(RawMessageData data)
        {
            // Read once, so a Stop on another thread cannot null it between the check and the
            // send. A socket closed meanwhile throws ObjectDisposedException instead.
            var client = _client;
            if (client == null)
            {
                throw new InvalidOperationException("The UDP client is not running.");
            }
            client.Send(data.RawData, data.RawData.Length, _remote);
        }

        private void Receive(object state)
        {
            var client = (UdpClient)state;
            // The identity check ends an old thread after Stop then Start, so two threads never
            // read at once.
            while (_isRunning && client == _client)
            {
                try
                {
                    // Receive fills in the sender's address. It is not passed on with the data.
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    var data = client.Receive(ref sender);
                    OnNewData?.Invoke(this, new UDPClientReadDataEventArgs(new RawMessageData(data)));
                }
                catch (ObjectDisposedException)
                {
                    // The socket was closed; the thread ends.
                    break;
                }
                catch (Exception ex)
                {
                    // Closing the socket in Stop ends a waiting Receive; that is not an error.
                    if (_isRunning && client == _client)
                    {
                        Report("Receiving UDP data failed: " + ex.Message, LogLevel.Error);
                    }
                }
            }
        }

        private void Report(string message, LogLevel level)
        {
            OnReportMessage?.Invoke(this, new OnTextMessageEventArgs(message, level, false));
        }
    }
}
