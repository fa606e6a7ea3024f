/*
 * Connects to a remote host over TCP and exchanges frames made of a four-byte length header
 * followed by a UTF-8 XML body. Connect validates the settings, and ConnectTcp opens the socket
 * and starts a background ReadData thread, which turns each received frame into a report queued to
 * the thread pool. SendMessage frames outgoing XML. A timer, switched on and off through the
 * "Heartbeat" message type, writes zero-length headers as heartbeats. The volatile _reading flag
 * is shared by callers, the read thread and the timer callback; it marks an open connection, and
 * DisconnectTcp clears it first so that failures caused by closing are not reported again.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Witness.Canary.Common.Common;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Extensions;
using Witness.Framework.Core.Network;
using Witness.Framework.Core.Utility;
using Witness.Framework.Interfaces.Enums;
using Witness.Plugin.ICD002Interface;
using ICD002 = Witness.Plugin.ICD002Interface.ICD002;

namespace Witness.Plugin.ICD002Client
{
    [Export("ICD002Client", typeof (ICanaryClientPlugin))]
    public class ICD002Client : CanaryClientPlugin
    {
        /// <summary>
        /// Size of the length prefix on every frame in both directions, heartbeats included.
        /// </summary>
        private const int HeaderLength = 4;

        /// <summary>
        /// Upper bound for the chunk buffer in ReadData. A 20000-byte body is read in chunks of at
        /// most 8192 bytes, for example 8192, 8192 and then 3616 when each read fills its request.
        /// </summary>
        private const int ReadBufferSize = 8192;

        private readonly PluginSettingsWrapper _settings;

        /// <summary>
        /// True only between a successful ConnectTcp and the next DisconnectTcp; SendMessage and
        /// OnHeartbeatTimer do nothing while it is false.
        /// </summary>
        private volatile bool _reading;

        private ASyncTcpClient _tcpClient;

        private NetworkStream _tcpStream;

        private Thread _readThread;

        private UISettings _uiSettings;

        /// <summary>
        /// Created idle in the constructor; only the SendHeartbeat setter starts and stops it.
        /// </summary>
        private readonly Timer _heartbeatTimer;
        private bool _sendHeartbeat;

        /// <summary>
        /// Acts only when the value actually changes, so setting false when already false logs
        /// nothing. True arms the timer with HeartbeatInterval as both due time and period in
        /// milliseconds, so the default 10000 sends a heartbeat every 10 seconds; false stops it.
        /// The interval is read only here, so an edited interval takes effect after the next
        /// toggle.
        /// </summary>
        private bool SendHeartbeat
        {
            get { return this._sendHeartbeat; }
            set
            {
                if (this._sendHeartbeat != value)
                {
                    this._sendHeartbeat = value;

                    if (this._sendHeartbeat)
                    {
                        this._heartbeatTimer.Change(this._settings.HeartbeatInterval, this._settings.HeartbeatInterval);
                    }
                    else
                    {
                        this._heartbeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }

                    base.ReportMessage(
                        string.Concat("Heartbeat message ", this._sendHeartbeat ? "now activated." : "deactivated."),
                        LogLevel.Info);
                }
            }
        }

        [ImportingConstructor]
        public ICD002Client(IClientPluginParameter pluginParameter)
            : base(pluginParameter)
        {
            this._settings = new PluginSettingsWrapper();
            // These names are exactly the cases that GetMessageData handles.
            this.MessageTypes = new string[]
                {
                    "Heartbeat",
                    "Alarm-Accepted",
                    "Alarm-Acknowledge",
                };

            // The single-argument Timer constructor leaves the timer unstarted until Change is
            // called.
            this._heartbeatTimer = new Timer(this.OnHeartbeatTimer);
        }

        public override void Start()
        {
            // Must run before Connect or Disconnect, because SetConnectionState calls into
            // _uiSettings.
            this._uiSettings = new UISettings(this._settings);
            this.SettingsControl = this._uiSettings;

            base.Start();
        }

        public override void Stop()
        {
            this.Disconnect();

            base.Stop();
        }

        public override void Connect()
        {
            /* Confirm we have valid IP address and port number */
            if (string.IsNullOrEmpty(this._settings.IPAddress))
            {
                this.ReportMessage("IP address appears to be invalid: " + this._settings.IPAddress, LogLevel.Error);
                return;
            }
            // Only a port below 1 is rejected here; the IP text is not parsed until the connect
            // attempt.
            if (this._settings.Port < 1)
            {
                this.ReportMessage("The TCP port appears to be invalid: " + this._settings.Port, LogLevel.Error);
                return;
            }

            /* Connect to the remote host */
            this.ConnectTcp();
        }

        public override void Disconnect()
        {
            this.DisconnectTcp();
            this.SendHeartbeat = false;

            this.ReportMessage(this.Name + " successfully disconnected.");
        }

        /// <summary>
        /// "Heartbeat" flips the heartbeat timer and returns null. The two report types return XML
        /// stamped with the local time. An unknown type or a failure while building the report also
        /// returns null.
        /// </summary>
        public override string GetMessageData(string msgType)
        {
            string xml = null;
            try
            {
                if (string.IsNullOrEmpty(msgType))
                {
                    return null;
                }

                switch (msgType)
                {
                    case "Heartbeat":
                        this.SendHeartbeat = !this.SendHeartbeat;
                        break;

                    case "Alarm-Accepted":
                        ICD002.AlarmAcceptedReport alarmRpt = new ICD002.AlarmAcceptedReport();
                        alarmRpt.Reported = DateTime.Now;
                        xml = alarmRpt.ToXMLDocumentString();
                        break;

                    case "Alarm-Acknowledge":
                        ICD002.AcknowledgmentReport ackRpt = new ICD002.AcknowledgmentReport();
                        ackRpt.Reported = DateTime.Now;
                        xml = ackRpt.ToXMLDocumentString();
                        break;
                }
            }
            catch (Exception e)
            {
                this.ReportMessage("Error creating ICD002 message: " + e.Message, LogLevel.Error);
            }

            return xml;
        }

        /// <summary>
        /// Returns true only when the whole frame was written and flushed; false when not
        /// connected, when there is no stream, or on any failure.
        /// </summary>
        public override bool SendMessage(string xml)
        {
            /* Do nothing if the local station is not connected */
            if (!this._reading)
            {
                return false;
            }
            
            try
            {
                /* Encode the XML string and prepend the length header */
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                // Example: a 10-byte body gives a 14-byte frame. The length passes through
                // Utility.SwapInt32 before BitConverter, the same call ReadData applies on
                // receipt, so both directions use one header byte order. A null xml makes GetBytes
                // throw, which lands in the catch below.
                byte[] header = BitConverter.GetBytes(Utility.SwapInt32(bytes.Length));

                byte[] data = new byte[header.Length + bytes.Length];
                Buffer.BlockCopy(header, 0, data, 0, header.Length);
                Buffer.BlockCopy(bytes, 0, data, header.Length, bytes.Length);
                
                if (this._tcpStream != null)
                {
                    this._tcpStream.Write(data, 0, data.Length);
                    this._tcpStream.Flush();
                    return true;
                }
            }
            catch (Exception e)
            {
                this.ReportMessage("SendMessage failed: " + e.Message, LogLevel.Error);

                // _reading is already false if DisconnectTcp ran, so a write failing on a closed
                // stream does not disconnect a second time.
                if (this._reading)
                {
                    /* Error probably indicates a closed connection */
                    Disconnect();
                }
            }

            return false;
        }


        private void ConnectTcp()
        {
            // Cleared first so that a failed attempt never leaves the connection flagged as open.
            this._reading = false;

            this.SetConnectionState(ConnectionState.Connecting);

            try
            {
                /* Create the TCP client and attempt to connect */
                this._tcpClient = new ASyncTcpClient { ExclusiveAddressUse = true };
                this._tcpClient.Connect(this._settings.IPAddress, this._settings.Port, 2000);

                if (this._tcpClient.Connected)
                {
                    this._tcpStream = this._tcpClient.GetStream();

                    /* Start the listening thread */
                    this._readThread = new Thread(this.ReadData)
                                           {
                                               IsBackground = true,
                                               Name = "ReadTcpData"
                                           };

                    // Set before Start so the thread's while loop does not exit on its first
                    // check.
                    this._reading = true;
                    this._readThread.Start();

                    this.SetConnectionState(ConnectionState.Connected);
                    this.ReportMessage(this.Name + " successfully connected to " + this._settings.IPAddress + " on port " + this._settings.Port);
                }
                else
                {
                    // Turns a false Connected result into an exception so it takes the same
                    // cleanup path as a thrown failure.
                    throw new Exception("Client connection failed - connect returned false.");
                }
            }
            catch (Exception e)
            {
                if (this._tcpClient != null)
                {
                    this._tcpClient.Close();
                }
                this.ReportMessage("Client connection failed: " + e.Message, LogLevel.Error);
                this.SetConnectionState(ConnectionState.Disconnected);
            }
        }

        /// <summary>
        /// Runs on the background read thread. For each frame it reads exactly four header bytes,
        /// decodes the length, then reads exactly that many body bytes. A Read returning 0 means
        /// the peer closed and becomes an IOException; any exception ends the loop.
        /// </summary>
        private void ReadData()
        {
            while (this._reading)
            {
                try
                {
                    /* Read the 4-byte header */
                    int read = 0;
                    byte[] header = new byte[HeaderLength];
                    while (read < HeaderLength)
                    {
                        int count = this._tcpStream.Read(header, read, (HeaderLength - read));
                        if (count == 0)
                        {
                            throw new IOException("Connection closed by remote host.");
                        }
                        read += count;
                    }

                    /* Determine the length of the packet */
                    int length = Utility.SwapInt32(BitConverter.ToInt32(header, 0));
                    // A length of zero or less is treated as a heartbeat with no body.
                    if (length > 0)
                    {
                        /* Read the remainder of the packet */
                        read = 0;
                        string packet;
                        using (MemoryStream received = new MemoryStream())
                        {
                            byte[] buffer = new byte[Math.Min(length, ReadBufferSize)];
                            while (read < length)
                            {
                                int count = this._tcpStream.Read(buffer, 0, Math.Min(buffer.Length, length - read));
                                if (count == 0)
                                {
                                    throw new IOException("Connection closed by remote host.");
                                }
                                received.Write(buffer, 0, count);
                                read += count;
                            }

                            /* Convert the byte array to a string */
                            packet = Encoding.UTF8.GetString(received.GetBuffer(), 0, (int)received.Length);
                        }

                        // Reporting is handed to the thread pool so the loop returns to Read
                        // without waiting on ReportIncomingData; the thread pool does not fix the
                        // order in which queued items run.
                        if (!string.IsNullOrEmpty(packet))
                        {
                            /* Queue async update */
                            ThreadPool.QueueUserWorkItem(this.AsyncReportMessage, new Tuple<string, MessageDataType>(packet, MessageDataType.IncomingMessage));
                        }
                    }
                    else if (this._settings.LogHeartbeats)
                    {
                        /* Queue async update */
                        ThreadPool.QueueUserWorkItem(this.AsyncReportMessage, new Tuple<string, MessageDataType>("Heartbeat received.", MessageDataType.Notification));
                    }
                }
                catch (Exception e)
                {
                    // A false _reading here means DisconnectTcp closed the stream, so the
                    // resulting error is expected and is not logged.
                    if (this._reading)
                    {
                        this.ReportMessage("Error reading incoming data: " + e.Message, LogLevel.Error);
                    }
                    break;
                }
            }

            /* Error probably indicates a closed connection */
            if (this._reading)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Unpacks the tuple queued by ReadData; any other argument is ignored.
        /// </summary>
        private void AsyncReportMessage(object args)
        {
            var message = args as Tuple<string, MessageDataType>;
            if (message != null)
            {
                this.ReportIncomingData(message.Item1, message.Item2);
            }
        }

        /// <summary>
        /// Can run more than once, because the null checks skip members already released. Clearing
        /// _reading before closing means a Read blocked in ReadData fails while the flag is already
        /// false.
        /// </summary>
        private void DisconnectTcp()
        {
            this._reading = false;

            this.SetConnectionState(ConnectionState.Disconnected);
            
            if (this._tcpStream != null)
            {
                this._tcpStream.Close();
            }
            this._tcpStream = null;

            if (this._tcpClient != null)
            {
                this._tcpClient.Close();
            }
            this._tcpClient = null;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It rechecks both flags because the timer can fire after
        /// heartbeats were switched off or the connection dropped.
        /// </summary>
        private void OnHeartbeatTimer(object state)
        {
            if (!this._sendHeartbeat || !this._reading)
            {
                return;
            }

            try
            {
                /* A heartbeat message is a header with a length of 0 */
                byte[] header = BitConverter.GetBytes(0);

                // Zero has the same four bytes in either byte order, so unlike SendMessage this
                // header needs no SwapInt32.
                this._tcpStream.Write(header, 0, header.Length);
                this._tcpStream.Flush();

                this.ReportMessage("Heartbeat sent.");
            }
            catch (Exception e)
            {
                this.ReportMessage("Error sending heartbeat: " + e.Message, LogLevel.Error);

                /* Error probably indicates a closed connection */
                if (this._reading)
                {
                    Disconnect();
                }
            }

        }

        /// <summary>
        /// The settings controls are enabled only in the Disconnected state, so address, port and
        /// interval cannot be edited while connecting or connected.
        /// </summary>
        protected override void SetConnectionState(ConnectionState state)
        {
            this._uiSettings.SetEnabled(state == ConnectionState.Disconnected);

            base.SetConnectionState(state);
        }
    }
}
