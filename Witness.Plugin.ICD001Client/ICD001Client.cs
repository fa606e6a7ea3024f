/*
 * Connects the host application to an ICD001 peer over TCP, or listens for it on a UDP port, and
 * relays what arrives. Connect picks the transport from the settings, opens it and starts a
 * background thread that reads ICDMessage packets and queues each string or heartbeat to
 * ReportIncomingData on the thread pool. GetMessageData builds XML command text for the names in
 * MessageTypes, and SendMessage wraps such text in an ICDMessage and writes it to the TCP stream,
 * as a timer can also do for heartbeats. The volatile _reading flag is shared by callers, the read
 * thread and the timer: Disconnect clears it first so that reads failing on the closed socket end
 * quietly, and any other exit from a read loop calls Disconnect.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Witness.Canary.Common.Common;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Extensions;
using Witness.Framework.Core.Network;
using Witness.Framework.Interfaces.Enums;
using Witness.Plugin.ICD001Interface;
using Witness.Plugin.ICD001Interface.Commands;

namespace Witness.Plugin.ICD001Client
{
    /// <summary>
    /// Exported under the contract name ICD001Client as an ICanaryClientPlugin; the importing
    /// constructor below receives its IClientPluginParameter from the composition container.
    /// </summary>
    [Export("ICD001Client", typeof (ICanaryClientPlugin))]
    public class ICD001Client : CanaryClientPlugin
    {
        /// <summary>
        /// Edited through the UISettings panel; read at connect time, when heartbeats are switched
        /// on, and on each received TCP heartbeat.
        /// </summary>
        private readonly PluginSettingsViewModel _settings;
        /// <summary>
        /// Backing flag for SendHeartbeat; OnHeartbeatTimer also reads it directly on timer
        /// threads.
        /// </summary>
        private bool _sendHeartbeat;
        /// <summary>
        /// Created without a due time, so it stays idle until SendHeartbeat calls Change.
        /// </summary>
        private readonly Timer _heartbeatTimer;

        /// <summary>
        /// True while a read loop should keep running; volatile because connect, disconnect and
        /// error paths write it while the read thread and timer thread read it.
        /// </summary>
        private volatile bool _reading;
        private UdpClient _udpClient;
        private ASyncTcpClient _tcpClient;
        private NetworkStream _tcpStream;
        private Thread _readThread;
        private UISettings _uiSettings;
        /// <summary>
        /// Passed by reference to UdpClient.Receive, which overwrites it with each datagram's
        /// sender.
        /// </summary>
        private IPEndPoint _endPoint;

        [ImportingConstructor]
        public ICD001Client(IClientPluginParameter pluginParameter) : base(pluginParameter)
        {
            _settings = new PluginSettingsViewModel();

            // Names offered to the host; each one is a case in GetMessageData.
            MessageTypes = new[]
                           {
                               "Heartbeat",
                               "Tracker-MoveRadar",
                               "Tracker-ShowTracks",
                               "Tracker-HideTracks",
                               "Track-Update",
                               "Camera-Override"
                           };

            _heartbeatTimer = new Timer(OnHeartbeatTimer);
        }

        #region CanaryClientPlugin members.
        /// <summary>
        /// Builds the settings panel around the same view model, so edits made there are what
        /// Connect reads; this must run before any connection-state change, since
        /// SetConnectionState touches _uiSettings.
        /// </summary>
        public override void Start()
        {
            _uiSettings = new UISettings(_settings);
            SettingsControl = _uiSettings;
            base.Start();
        }

        public override void Stop()
        {
            Disconnect();
            base.Stop();
        }

        public override void Connect()
        {
            // These checks only log at Verbose level; the connect attempt still goes ahead with
            // the same values.
            if (string.IsNullOrEmpty(_settings.IPAddress))
            {
                ReportMessage(string.Format("IP address appears to be invalid: {0}", _settings.IPAddress),
                              LogLevel.Verbose);
            }

            if (_settings.Port < 1)
            {
                ReportMessage(string.Format("The TCP port appears to be invalid: {0}", _settings.Port), LogLevel.Verbose);
            }

            if (_settings.ProtocolType == NetworkProtocolType.Tcp)
            {
                ConnectTcp();
            }
            else
            {
                ConnectUdp();
            }
        }

        /// <summary>
        /// Chooses the teardown by the current ProtocolType; the protocol box is disabled while
        /// connected (see SetConnectionState), so from the panel it cannot change between connect
        /// and disconnect.
        /// </summary>
        public override void Disconnect()
        {
            if (_settings.ProtocolType == NetworkProtocolType.Tcp)
            {
                DisconnectTcp();
            }
            else
            {
                DisconnectUdp();
            }

            // Stops the heartbeat timer; the setter logs only if heartbeats were running.
            SendHeartbeat = false;

            ReportMessage(Name + " successfully disconnected.", LogLevel.Status);
        }

        /// <summary>
        /// Returns XML command text for one of the MessageTypes names, or null in UDP mode, for an
        /// empty or unknown name, on a build error, and for Heartbeat, which toggles the periodic
        /// heartbeat instead of producing text.
        /// </summary>
        public override string GetMessageData(string msgType)
        {
            if (_settings.ProtocolType == NetworkProtocolType.Udp)
            {
                ReportMessage(
                    "The UDP server does not support receiving command messages. Please switch to the TCP server.",
                    LogLevel.Warning);
                return null;
            }

            try
            {
                if (string.IsNullOrEmpty(msgType))
                {
                    return null;
                }

                switch (msgType)
                {
                    case "Heartbeat":
                        // Each call flips the state: the first starts heartbeats, the next stops
                        // them; the break leads to the null return at the end.
                        SendHeartbeat = !SendHeartbeat;
                        break;

                    case "Tracker-MoveRadar":
                        var trackerCmdMove = new TrackerCommand
                                             {
                                                 CommandType = TrackerCommandType.Move,
                                                 Payload = new TrackerCommandPayloadMove()
                                             };
                        return trackerCmdMove.ToXMLDocumentString();

                    case "Tracker-ShowTracks":
                        var trackerCmdShow = new TrackerCommand {CommandType = TrackerCommandType.ShowTracks};
                        return trackerCmdShow.ToXMLDocumentString();

                    case "Tracker-HideTracks":
                        var trackerCmdHide = new TrackerCommand {CommandType = TrackerCommandType.HideTracks};
                        return trackerCmdHide.ToXMLDocumentString();

                    case "Track-Update":
                        var trackCmdPayloadUpdate = new TrackCommandPayloadUpdate();
                        // Stamped with the current local time and a fresh Guid, so each call
                        // yields a distinct update message.
                        var trackCmdUpdate = new TrackCommand
                                             {
                                                 MsgTimeStamp = DateTime.Now,
                                                 UniqueId = Guid.NewGuid(),
                                                 Payload = trackCmdPayloadUpdate
                                             };
                        return trackCmdUpdate.ToXMLDocumentString();

                    case "Camera-Override":
                        var cameraCmd = new CameraCommand {CommandType = CameraCommandType.ClearActiveTarget};
                        return cameraCmd.ToXMLDocumentString();
                }
            }
            catch (Exception e)
            {
                ReportMessage("Error creating ICD001 message: " + e.Message, LogLevel.Verbose);
            }

            return null;
        }

        /// <summary>
        /// Sends only over an active TCP link: returns false when no read loop runs, in UDP mode,
        /// when the stream is gone, or when the write throws, which also tears the link down.
        /// </summary>
        public override bool SendMessage(string data)
        {
            if (!_reading)
            {
                return false;
            }

            if (_settings.ProtocolType == NetworkProtocolType.Udp)
            {
                ReportMessage(
                    "The UDP server does not support receiving command messages. Please switch to the TCP server.",
                    LogLevel.Warning);
                return false;
            }

            try
            {
                // Wraps the text in an ICDMessage; TotalBytes is what goes on the wire.
                var message = new ICDMessage(data);
                var bytes = message.TotalBytes();

                if (_tcpStream != null)
                {
                    _tcpStream.Write(bytes, 0, bytes.Length);
                    _tcpStream.Flush();
                    return true;
                }
            }
            catch (Exception e)
            {
                ReportMessage("SendMessage failed: " + e.Message, LogLevel.Verbose);
                // A write that failed because Disconnect already ran finds _reading false and does
                // not run it again.
                if (_reading)
                {
                    Disconnect();
                }
            }

            return false;
        }
        #endregion

        #region Private Methods.
        /// <summary>
        /// The timer is started or stopped only when the value actually changes, and each change is
        /// logged once.
        /// </summary>
        private bool SendHeartbeat
        {
            get { return _sendHeartbeat; }

            set
            {
                if (_sendHeartbeat != value)
                {
                    _sendHeartbeat = value;
                    if (_sendHeartbeat)
                    {
                        // Due time and period are both the interval in milliseconds: with the
                        // default 10000, the first heartbeat goes out 10 s after activation and
                        // then every 10 s; the interval is read only here.
                        _heartbeatTimer.Change(_settings.HeartbeatInterval, _settings.HeartbeatInterval);
                    }
                    else
                    {
                        // Infinite due time and period park the timer without disposing it, so it
                        // can be restarted later.
                        _heartbeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }

                    ReportMessage(
                        string.Format("Heartbeat message {0}",
                                      (_sendHeartbeat ? "now activated." : "deactivated.")),
                        LogLevel.Message);
                }
            }
        }

        /// <summary>
        /// Connects on the caller's thread and, on success, hands reading to a background thread;
        /// any failure closes the client and reports Disconnected instead.
        /// </summary>
        private void ConnectTcp()
        {
            _reading = false;

            SetConnectionState(ConnectionState.Connecting);
            try
            {
                _tcpClient = new ASyncTcpClient {ExclusiveAddressUse = true};
                _tcpClient.Connect(_settings.IPAddress, _settings.Port, 2000);

                if (_tcpClient.Connected)
                {
                    // The stream must be set before the read thread starts, since ReadData uses it
                    // at once.
                    _tcpStream = _tcpClient.GetStream();

                    // Background, so the thread does not keep the process alive on exit.
                    _readThread = new Thread(ReadData) {IsBackground = true, Name = "ReadTcpData"};

                    // Set before Start so the new thread's loop condition is already true.
                    _reading = true;
                    _readThread.Start();

                    SetConnectionState(ConnectionState.Connected);

                    ReportMessage(
                        string.Format("{0} successfully connected to {1} on port {2}",
                                      Name, _settings.IPAddress, _settings.Port), LogLevel.Status);
                }
                else
                {
                    throw new Exception("Client connection failed - connect returned false.");
                }
            }
            catch (Exception e)
            {
                // Closes the partly opened client; the Disconnected state then re-enables the
                // settings fields.
                if (_tcpClient != null)
                {
                    _tcpClient.Close();
                }
                ReportMessage("Client connection failed: " + e.Message, LogLevel.Verbose);
                SetConnectionState(ConnectionState.Disconnected);
            }
        }

        /// <summary>
        /// Binds a local UDP listener on the configured port; the IP address appears only in the
        /// log text, as datagrams from any sender are accepted.
        /// </summary>
        private void ConnectUdp()
        {
            _reading = false;

            SetConnectionState(ConnectionState.Connecting);
            try
            {
                _udpClient = new UdpClient(_settings.Port);
                _endPoint = new IPEndPoint(IPAddress.Any, _settings.Port);

                _readThread = new Thread(ReadUdpData) {IsBackground = true, Name = "ReadUdpData"};

                _reading = true;
                _readThread.Start();

                SetConnectionState(ConnectionState.Connected);

                ReportMessage(
                    string.Format("{0} UDP connection to {1} on port {2} ready", Name,
                                  _settings.IPAddress, _settings.Port), LogLevel.Status);
            }
            catch (Exception e)
            {
                ReportMessage("Failed to connect UDP client: " + e.Message, LogLevel.Verbose);
                SetConnectionState(ConnectionState.Disconnected);
            }
        }

        /// <summary>
        /// TCP read loop: reads a fixed-size header, then for string messages exactly MessageLength
        /// body bytes. Headers that are not valid are skipped without reading a body, and valid
        /// types other than string and heartbeat are ignored.
        /// </summary>
        private void ReadData()
        {
            while (_reading)
            {
                try
                {
                    var headerData = new byte[ICDMessage.HeaderLength]; //Read header.
                    // The header can arrive over several reads. A zero read means the peer closed
                    // the connection, so the loop ends and the link is torn down below.
                    int headerRead = 0, count;
                    while (headerRead < ICDMessage.HeaderLength &&
                           (count = _tcpStream.Read(headerData, headerRead, ICDMessage.HeaderLength - headerRead)) > 0)
                    {
                        headerRead += count;
                    }
                    if (headerRead < ICDMessage.HeaderLength)
                    {
                        break;
                    }
                    // Built from the header alone; its MessageType and MessageLength drive the
                    // body read below.
                    var message = new ICDMessage(headerData);

                    if (message.IsValid)
                    {
                        switch (message.MessageType) //Read Body.
                        {
                            case ICDMessage.MessageTypes.String:
                                // A zero-length string message has no body to read and is dropped.
                                if (message.MessageLength > 0)
                                {
                                    // Example: MessageLength 20000 gives an 8192-byte chunk and
                                    // reads of at most 8192 bytes, so at least three reads; a
                                    // 300-byte message allocates only 300 bytes.
                                    const int chunkSize = 8192;
                                    int remaining = message.MessageLength;
                                    var chunk = new byte[Math.Min(remaining, chunkSize)];
                                    string receivedMsg;
                                    using (var stringData = new MemoryStream())
                                    {
                                        while (remaining > 0)
                                        {
                                            var read = _tcpStream.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                                            // Unlike the header loop, a close in mid-body is
                                            // treated as an error; the catch below logs it and
                                            // leaves the loop.
                                            if (read == 0)
                                            {
                                                throw new IOException("Connection closed by the remote host.");
                                            }
                                            stringData.Write(chunk, 0, read);
                                            remaining -= read;
                                        }

                                        // GetBuffer avoids a copy, but its array can be longer
                                        // than the data written, so only Length bytes are decoded.
                                        receivedMsg = System.Text.Encoding.UTF8.GetString(stringData.GetBuffer(), 0, (int) stringData.Length);
                                    }

                                    if (!string.IsNullOrEmpty(receivedMsg))
                                    {
                                        // Reporting is queued on the thread pool so the read loop
                                        // goes back to the socket without waiting for the handler.
                                        ThreadPool.QueueUserWorkItem(AsyncReportMessage,
                                                                     new Tuple<string, MessageDataType>(
                                                                         receivedMsg, MessageDataType.String));
                                    }
                                }
                                break;

                            case ICDMessage.MessageTypes.Heartbeat:
                                // Read for every heartbeat, so toggling the checkbox while
                                // connected takes effect at once.
                                if (_settings.LogHeartbeats)
                                {
                                    ThreadPool.QueueUserWorkItem(AsyncReportMessage,
                                                                 new Tuple<string, MessageDataType>(
                                                                     "Heartbeat received.", MessageDataType.Heartbeat));
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // When Disconnect closed the stream, _reading is already false, so the
                    // resulting read error is not logged.
                    if (_reading)
                    {
                        ReportMessage("Error reading incoming data: " + e.Message, LogLevel.Verbose);
                    }
                    break;
                }
            }

            // Reached on peer close or a read error while still active; Disconnect then runs on
            // this read thread, clears _reading and updates the state.
            if (_reading)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// UDP read loop: each datagram is parsed whole as one ICDMessage; heartbeats are reported
        /// here regardless of LogHeartbeats, and only string messages with a body are passed on.
        /// </summary>
        private void ReadUdpData()
        {
            while (_reading)
            {
                try
                {
                    if (_endPoint != null)
                    {
                        // Blocks until a datagram arrives; closing _udpClient in DisconnectUdp
                        // makes it throw, which ends the loop.
                        var bytes = _udpClient.Receive(ref _endPoint);

                        if (bytes.Length > 0)
                        {
                            var message = new ICDMessage(bytes);
                            if (message.IsValid)
                            {
                                switch (message.MessageType)
                                {
                                    case ICDMessage.MessageTypes.Heartbeat:
                                        ThreadPool.QueueUserWorkItem(AsyncReportMessage,
                                                                     new Tuple<string, MessageDataType>(
                                                                         "Heartbeat received.", MessageDataType.Heartbeat));
                                        break;

                                    case ICDMessage.MessageTypes.String:
                                        if (message.MessageLength > 0)
                                        {
                                            var data = System.Text.Encoding.UTF8.GetString(message.Message);
                                            ThreadPool.QueueUserWorkItem(AsyncReportMessage,
                                                                         new Tuple<string, MessageDataType>(data,
                                                                                                            MessageDataType
                                                                                                                .String));
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (_reading)
                    {
                        ReportMessage("ReadUdpData Error: " + e.Message, LogLevel.Verbose);
                    }
                    break;
                }
            }

            if (_reading)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Thread-pool callback: unpacks the text and data type queued by the read loops; any other
        /// argument is ignored.
        /// </summary>
        private void AsyncReportMessage(object args)
        {
            var message = args as Tuple<string, MessageDataType>;
            if (message != null)
            {
                ReportIncomingData(message.Item1, message.Item2);
            }
        }

        /// <summary>
        /// Clears _reading first so the read thread treats the coming stream error as a shutdown;
        /// both fields are then nulled, and SendMessage checks the stream for null before writing.
        /// </summary>
        private void DisconnectTcp()
        {
            _reading = false;
            SetConnectionState(ConnectionState.Disconnected);

            if (_tcpStream != null)
            {
                _tcpStream.Close();
            }

            _tcpStream = null;

            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }

            _tcpClient = null;
        }

        /// <summary>
        /// Closing the client unblocks Receive in ReadUdpData, and since _reading is already false
        /// the loop exits without logging.
        /// </summary>
        private void DisconnectUdp()
        {
            _reading = false;

            SetConnectionState(ConnectionState.Disconnected);

            if (_udpClient != null)
            {
                _udpClient.Close();
            }

            _udpClient = null;
        }

        /// <summary>
        /// Timer-thread callback: while heartbeats are on and a link is active, writes a
        /// heartbeat-type ICDMessage with an empty body to the TCP stream; a write failure tears
        /// the link down.
        /// </summary>
        private void OnHeartbeatTimer(object state)
        {
            if (_sendHeartbeat && _reading)
            {
                try
                {
                    var message = new ICDMessage(string.Empty) {MessageType = ICDMessage.MessageTypes.Heartbeat};
                    var bytes = message.TotalBytes();

                    _tcpStream.Write(bytes, 0, bytes.Length);
                    _tcpStream.Flush();

                    ReportMessage("Heartbeat sent.", LogLevel.Status);
                }
                catch (Exception e)
                {
                    ReportMessage("Error sending heartbeat: " + e.Message, LogLevel.Verbose);
                    if (_reading)
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Enables the settings fields only in the Disconnected state, so address, port, protocol
        /// and interval cannot be edited while connecting or connected; it runs on whichever thread
        /// changes state, and SetEnabled moves the work to the UI thread.
        /// </summary>
        protected override void SetConnectionState(ConnectionState state)
        {
            _uiSettings.SetEnabled(state == ConnectionState.Disconnected);
            base.SetConnectionState(state);
        }
        #endregion
    }
}
