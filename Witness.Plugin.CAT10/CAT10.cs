/*
 * Sends and receives Asterix CAT-10 track reports over one UDP client, with each direction
 * switched on by its own configuration flag. Start loads or creates the configuration, then
 * prepares the message constructor and subscribes to new tracks for sending, prepares the
 * interpreter and subscribes to incoming datagrams for listening, and finally arms the periodic
 * timer. Each new track is either sent at once or left for the timer, and is added to the track
 * buffer in both cases. Each timer tick sends a status message, closes expired tracks, flushes the
 * buffer when buffering is on, and cleans the interpreter's register. Stop undoes these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading;
using Witness.Canary.Common.Common;
using Witness.Canary.Common.Config;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Interfaces;
using Witness.Framework.Common.Galvaza;
using Witness.Framework.Common.TrackHandling;
using Witness.Framework.Core.Network.TcpNetworkData;
using Witness.Framework.Core.Utility;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;
using Witness.Framework.Interfaces.Network;

namespace Witness.Plugin.CAT10
{
    /// <summary>
    /// Asterix Cat-10 sender and receiver plugin
    /// Reports track detail over a UDP channel
    /// </summary>
    [Export("CAT-10", typeof(ICanaryPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CAT10 : CanaryPlugin, ICAT10HostPlugin
    {
        #region Fields

        /// <summary>
        /// May be null; Start then returns early without subscribing, starting UDP or arming the
        /// timer.
        /// </summary>
        public readonly ICanaryPluginServer CanaryPluginServer;
        private const string PluginName = "Asterix CAT-10 Plugin";
        private const string PluginGuid = "B8164D68-1016-4FAA-B293-EDA426195ED7";
        private const string PluginStarted = "{0} started successfully";
        private const string PluginFailed = "{0} startup failed with Error: {1}";
        private const string PluginStopped = "{0} stopped";
        private const string UdpServerStarted = "UDP Server Started. Remote Address: {0},{1}.";
        private const string UdpServerStopped = "UDP Server Stopped.";
        internal const string UdpServerError = "UDP Server message: {0}";
        private const string SendingCat10Track = "Sending CAT-10 report for track {0}";
        private const string SendingCat10Buffer = "Sending CAT-10 report for {0} buffered tracks";
        private const string SendingCat10Expired = "Sending CAT-10 report to close expired tracks";
        private const string SendingCat10Status = "Sending CAT-10 Status message";
        private const string SendingCat10Error = "Sending Asterix Cat-10 message failed with error: {0}";
        private const string ParseCat10Error = "Error parsing CAT-10 message. Error Content: {0}";
        internal const string ReceivedCat10 = "CAT-10 Message Received";
        /// <summary>
        /// Drives OnTimerTick; it stays disarmed until Start calls Change with the configured
        /// interval.
        /// </summary>
        private readonly ITimer _timer;
        /// <summary>
        /// Holds every reported track so the timer can resend buffered tracks and close expired
        /// ones.
        /// </summary>
        private readonly ITrackBuffer _trackBuffer;
        /// <summary>
        /// One client is shared by sending and listening, so Start and Stop guard against starting
        /// or stopping it twice.
        /// </summary>
        private readonly IUDPClientServer _udpClient;
        /// <summary>
        /// Created in Start only when listening is enabled; it stays null otherwise, which
        /// OnTimerTick checks.
        /// </summary>
        private CAT10Interperter _cat10Interperter;
        /// <summary>
        /// Created in Start only when sending is enabled; the send paths run only under that flag.
        /// </summary>
        private CAT10Constructor _cat10Constructor;

        #endregion

        /// <summary>
        /// Plugin configuration
        /// </summary>
        public IPluginConfigCAT10 Config
        {
            get { return (IPluginConfigCAT10)PluginConfig; }
        }

        /// <summary>
        /// Plugin name
        /// </summary>
        public override string Name
        {
            get { return PluginName; }
        }

        #region Construct

        [ImportingConstructor]
        public CAT10(IPluginParameter args) : base(args)
        {
            TypeOfConfig = typeof(PluginConfig);
            CanaryPluginServer = args.PluginServer;
            UniqueId = new Guid(PluginGuid);

            // Timeout.Infinite for both due time and period means no callback fires until Start
            // re-arms the timer.
            _timer = new GalvazaTimer(OnTimerTick, null, Timeout.Infinite, Timeout.Infinite);
            _trackBuffer = new TrackBuffer();
            _udpClient = new UDPClientServer();
        }

        /// <summary>
        /// Test constructor
        /// </summary>
        public CAT10(IPluginParameter args,ITimer timer, ITrackBuffer trackBuffer, IUDPClientServer udpClientServer)
            : base(args)
        {
            TypeOfConfig = typeof(PluginConfig);
            CanaryPluginServer = args.PluginServer;
            UniqueId = new Guid(PluginGuid);
            _timer = timer;
            // The injected timer is given the tick callback here, because it was not created with
            // one.
            _timer.Callback = OnTimerTick;
            _trackBuffer = trackBuffer;
            _udpClient = udpClientServer;
        }

        #endregion

        #region Plugin

        public override void Start()
        {
            try
            {
                base.Start();
                GetPluginConfig();
                // If GetPluginConfig leaves no configuration, a default one is created and saved
                // so the flags below can be read.
                if (Config == null)
                {
                    PluginConfig = new PluginConfig();
                    UpdatePluginConfig(Config);
                }

                // Without a server there is nowhere to get or send tracks, so nothing else starts
                // and no started message is reported.
                if (CanaryPluginServer == null) return;

                if (Config != null && Config.SendCAT10)
                {
                    _cat10Constructor = new CAT10Constructor(this);
                    StartUdpClient();
                    CanaryPluginServer.OnNewTrack += NewTrackHandler;
                }

                if (Config != null && Config.ListenCAT10)
                {
                    _cat10Interperter = new CAT10Interperter(this);
                    // When sending is also enabled, the client is already running, so it is not
                    // started again and its report handler is not subscribed twice.
                    if (!_udpClient.IsRunning)
                        StartUdpClient();
                    _udpClient.OnNewData += UdpMessageHandler;
                }

                // The due time and the period are the same, so the first tick comes one full
                // interval after start.
                if (Config != null)
                    _timer.Change(Config.TimerTick, Config.TimerTick);

                ReportMessage(this, string.Format(PluginStarted, Name));
            }
            catch (Exception ex)
            {
                // Steps that completed before the exception stay active; only the failure is
                // reported.
                ReportMessage(this, string.Format(PluginFailed, Name, ex.Message));
            }
        }

        public override void Stop()
        {
            // The timer is disarmed first so that no new tick is scheduled while handlers and the
            // client are being torn down.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);

            if (Config != null && Config.SendCAT10 && CanaryPluginServer != null)
            {
                CanaryPluginServer.OnNewTrack -= NewTrackHandler;
                // StopUdpClient returns when the client is not running, so when both flags are set
                // the second call does nothing.
                StopUdpClient();
            }

            if (Config != null && Config.ListenCAT10)
            {
                _udpClient.OnNewData -= UdpMessageHandler;
                StopUdpClient();
            }

            base.Stop();

            ReportMessage(this, string.Format(PluginStopped, Name));
        }

        #endregion

        #region UdpClient

        private void OnUdpMessageHandler(object sender, OnTextMessageEventArgs e)
        {
            ReportMessage(string.Format(UdpServerError, e.Message), e.MessageLogLevel);
        }

        private void StartUdpClient()
        {
            _udpClient.IpAddress =  Config.UdpServer.RemoteIPAddress;
            _udpClient.InterfaceIpAddress = IPAddress.Any.ToString();
            _udpClient.Port = Config.UdpServer.Port;
            _udpClient.OnReportMessage += OnUdpMessageHandler;
            _udpClient.Start();
            ReportMessage(string.Format(UdpServerStarted, _udpClient.IpAddress, _udpClient.Port));
        }

        private void StopUdpClient()
        {
            // Makes repeated calls harmless and keeps the report handler from being unsubscribed
            // more than once.
            if (!_udpClient.IsRunning) return;
            _udpClient.Stop();
            _udpClient.OnReportMessage -= OnUdpMessageHandler;
            ReportMessage(UdpServerStopped, LogLevel.Debug);
        }

        #endregion

        /// <summary>
        /// Handle Udp message
        /// </summary>
        private void UdpMessageHandler(object sender, UDPClientReadDataEventArgs args)
        {
            // Datagrams under four bytes are dropped without parsing.
            if (args.Data == null || args.Data.RawData.Length < 4) return;

            try
            {
                List<TrackBase> tracks;
                // A false result drops the datagram quietly; decoded tracks are passed on to the
                // server one by one.
                if (!_cat10Interperter.AttemptToReadCat10(args.Data.RawData, out tracks))
                    return;

                ReportMessage(ReceivedCat10, LogLevel.Info);
                foreach (var it in tracks)
                {
                    CanaryPluginServer.SendTrack(it);
                }
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format(ParseCat10Error, ex.Message), LogLevel.Error);
            }
        }

        /// <summary>
        /// On new track handler. Send CAT-10 message
        /// </summary>
        private void NewTrackHandler(object sender, OnNewTrackEventArgs e)
        {
            // Tracks in the New, InitialisingTrack or Unknown status are not reported.
            if (e.Track.Status == Framework.Interfaces.Enums.TrackStatus.New ||
                e.Track.Status == Framework.Interfaces.Enums.TrackStatus.InitialisingTrack ||
                e.Track.Status == Framework.Interfaces.Enums.TrackStatus.Unknown) return;

            // Tracks whose source type is ASTERIX are never sent.
            if (e.Track.SourceType == Framework.Interfaces.Enums.TrackSourceType.ASTERIX) return;

            try
            {
                if (!Config.BufferTracks)
                {
                    List<Framework.Interfaces.ITrack> tracks = new List<Framework.Interfaces.ITrack>{e.Track};
                    // The list is passed by ref; the loops in SendTracksFromBuffer and
                    // CloseExpired end only when these calls have emptied it.
                    var message = _cat10Constructor.BuildTrackMessage(ref tracks);
                    _udpClient.SendData(new RawMessageData(message.ToArray()));
                    ReportMessage(this, string.Format(SendingCat10Track, e.Track.TrackId), LogLevel.Info);
                }
                // Runs in both modes, so tracks that were sent at once are also tracked for expiry
                // and closing.
                _trackBuffer.Add(e.Track);
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format(SendingCat10Error, ex.Message), LogLevel.Error);
            }
        }

        /// <summary>
        /// Periodic timer handler
        /// </summary>
        private void OnTimerTick(object state)
        {
            // Sending work is skipped while the client is not running, for example after a failed
            // start.
            if (Config.SendCAT10 && _udpClient.IsRunning)
            {
                SendStatusMessage();
                CloseExpired();

                if (Config.BufferTracks)
                    SendTracksFromBuffer();
            }

            // The register is cleaned only when the interpreter exists.
            if(Config.ListenCAT10 && _cat10Interperter != null)
                _cat10Interperter.CleanTrackGuidRegister();
        }

        /// <summary>
        /// Send tracks from track buffer
        /// </summary>
        private void SendTracksFromBuffer()
        {
            // ToList takes a snapshot, so tracks added during sending do not change this loop.
            List<Framework.Interfaces.ITrack> tracks = _trackBuffer.Tracks.ToList();
            if (tracks.Count == 0) return;

            try
            {
                int total = tracks.Count;
                // Each call builds one message from the front of the list. For example, if it
                // consumes three of seven tracks, three datagrams are sent for 3, 3 and 1 tracks.
                while (tracks.Count > 0)
                {
                    var message = _cat10Constructor.BuildTrackMessage(ref tracks);
                    _udpClient.SendData(new RawMessageData(message.ToArray()));
                }

                // The count is taken before the loop because the loop empties the list.
                ReportMessage(this, string.Format(SendingCat10Buffer, total), LogLevel.Info);
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format(SendingCat10Error, ex.Message), LogLevel.Error);
            }
        }

        /// <summary>
        /// Send closed messages for expired tracks
        /// </summary>
        private void CloseExpired()
        {
            List<Framework.Interfaces.ITrack> expiredTracks = _trackBuffer.ExpiredTracks.ToList();
            if (expiredTracks.Count == 0) return;
            try
            {
                foreach (var it in expiredTracks)
                {
                    // Marking the track Dead makes the following messages report it as closed.
                    // Removing it from the buffer keeps the next tick from closing or resending
                    // it.
                    it.Status = Framework.Interfaces.Enums.TrackStatus.Dead;
                    _trackBuffer.Remove(it);
                }

                while (expiredTracks.Count > 0)
                {
                    var message = _cat10Constructor.BuildTrackMessage(ref expiredTracks);
                    _udpClient.SendData(new RawMessageData(message.ToArray()));
                    // Reported once for each datagram sent, not once for each tick.
                    ReportMessage(this, SendingCat10Expired, LogLevel.Info);
                }
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format(SendingCat10Error, ex.Message), LogLevel.Error);
            }
        }

        /// <summary>
        /// Send status message
        /// </summary>
        private void SendStatusMessage()
        {
            try
            {
                var message = _cat10Constructor.BuildStatusMessage();
                _udpClient.SendData(new RawMessageData(message.ToArray()));
                ReportMessage(this, SendingCat10Status, LogLevel.Info);
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format(SendingCat10Error, ex.Message), LogLevel.Error);
            }
        }

        /// <summary>
        /// Public so that the constructor and interpreter, which are given this plugin, can write
        /// to the plugin's log at Debug level unless told otherwise.
        /// </summary>
        public void ReportLogMessage(string message, LogLevel loglevel = LogLevel.Debug)
        {
            ReportMessage(message, loglevel);
        }
    }
}
