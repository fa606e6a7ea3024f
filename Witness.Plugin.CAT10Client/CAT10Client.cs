/*
 * Bridges a UDP endpoint and CAT-10 binary messages for the plugin host. Connect starts the UDP
 * client with the bound settings and subscribes OnNewDataHandler, which hands datagrams of four or
 * more bytes to the interpreter and reports each decoded track as text; Disconnect and Stop undo
 * this. In the other direction, GetMessageData produces a sample text for a message type, and
 * SendMessage turns such text into bytes through the constructor and sends it over UDP.
 * ReportLogMessage routes host log text to data or log output by its prefix. Start must run before
 * Connect or any connection-state change, since it creates the settings control, interpreter and
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using Witness.Canary.Common.Common;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Galvaza;
using Witness.Framework.Core;
using Witness.Framework.Core.Common;
using Witness.Framework.Core.Network;
using Witness.Framework.Interfaces;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;
using Witness.Framework.Interfaces.Network;
using Witness.Plugin.CAT10;
using System.Net;
using System.Xml.Linq;
using Witness.Framework.Common.Extensions;
using ClassificationTypes = Witness.Framework.Interfaces.Enums.ClassificationTypes;
using RawMessageData = Witness.Framework.Core.Network.TcpNetworkData.RawMessageData;

namespace Witness.Plugin.CAT10Client
{
    /// <summary>
    /// Exported to MEF under the contract name CAT10Client as an ICanaryClientPlugin; the importing
    /// constructor receives the host parameter.
    /// </summary>
    [Export("CAT10Client", typeof(ICanaryClientPlugin))]
    public class CAT10Client : CanaryClientPlugin, ICAT10HostPlugin
    {
        // Error log strings
        private const string UdpServerStarted = "UDP Server Started. Remote Address: {0},{1}.";
        private const string UdpServerStopped = "UDP Server Stopped.";
        private const string UdpServerError = "UDP Server message: {0}";
        private const string ParseCat10Error = "Error parsing CAT-10 message. Error Content: {0}";

        // Message logs
        private const string ReceivedCat10 = "CAT-10 Message Received";

        // Message message types
        private const string MsgTypeStatusAllGreen = "Status Report - All Green";
        private const string MsgTypeStatusNoGo = "Status Report - No Go";
        private const string MsgTypeTrack = "Track Report";

        // Test message formats
        private const string MsgTextStatusAllGreen = "Status Message: All Green";
        private const string MsgTextStatusNoGo = "Status Message: No go";
        /// <summary>
        /// Placeholder order must match the argument order in GetMessageData, and the attribute
        /// names must match those read back in GetTrackData.
        /// </summary>
        private const string MsgTextTrack = "<Track Classification=\"{0}\" Latitude=\"{1}\" Longitude=\"{2}\" PositionX=\"{3}\" PositionY=\"{4}\" Speed=\"{5}\" Direction=\"{6}\" TrackId=\"{7}\" Coasting=\"{8}\" Strength=\"{9}\" Status=\"{10}\" />";

        /// <summary>
        /// Shared by the settings control binding, Connect, StartUdpClient and Config, so values
        /// edited in the UI are the ones the next Connect uses.
        /// </summary>
        private readonly PluginSettingsViewModel _settings;
        private UISettings _uiSettings;
        private readonly IUDPClientServer _udpClient;

        private CAT10Interperter _cat10Interperter;
        private CAT10Constructor _cat10Constructor;

        [ImportingConstructor]
        public CAT10Client(IClientPluginParameter pluginParameter) : base(pluginParameter)
        {
            _settings = new PluginSettingsViewModel();
            _udpClient = new UDPClientServer();
            // GetMessageData switches on these same strings; a type listed here without a matching
            // case returns null.
            MessageTypes = new string[] { MsgTypeTrack, MsgTypeStatusAllGreen, MsgTypeStatusNoGo };
        }

        public override void Start()
        {
            _uiSettings = new UISettings(_settings);
            SettingsControl = _uiSettings;

            // Both receive this plugin as their host and are rebuilt on every Start.
            _cat10Interperter = new CAT10Interperter(this);
            _cat10Constructor = new CAT10Constructor(this);

            base.Start();
        }

        public override void Stop()
        {
            Disconnect();
            base.Stop();
        }

        private void StartUdpClient()
        {
            _udpClient.IpAddress = _settings.IPAddress;
            // Listens on all local interfaces; only the remote address and port come from
            // settings.
            _udpClient.InterfaceIpAddress = IPAddress.Any.ToString();
            _udpClient.Port = _settings.Port;

            _udpClient.OnReportMessage += OnUdpMessageHandler;
            _udpClient.Start();
            ReportMessage(string.Format(UdpServerStarted, _udpClient.IpAddress, _udpClient.Port));
        }

        private void StopUdpClient()
        {
            // This guard lets Disconnect run when no client was started, for example Stop before
            // any Connect.
            if (!_udpClient.IsRunning)
            {
                return;
            }
            _udpClient.Stop();
            _udpClient.OnReportMessage -= OnUdpMessageHandler;
            ReportMessage(UdpServerStopped, LogLevel.Debug);
        }

        private void OnUdpMessageHandler(object sender, OnTextMessageEventArgs e)
        {
            ReportMessage(string.Format(UdpServerError, e.Message), e.MessageLogLevel);
        }

        public override void Connect()
        {
            // These checks only log; StartUdpClient still runs with the values as they are.
            if (string.IsNullOrEmpty(_settings.IPAddress))
            {
                ReportMessage("IP address appears to be invalid: " + _settings.IPAddress, LogLevel.Error);
            } 
            if (_settings.Port < 1)
            {
                ReportMessage("The port appears to be invalid: " + _settings.Port, LogLevel.Error);
            }

            StartUdpClient();
            // The data subscription is added after the client starts and removed in Disconnect
            // after it stops.
            _udpClient.OnNewData += OnNewDataHandler;

            base.Connect();
        }

        public override void Disconnect()
        {
            StopUdpClient();
            _udpClient.OnNewData -= OnNewDataHandler;

            base.Disconnect();
        }

        private void OnNewDataHandler(object sender, UDPClientReadDataEventArgs args)
        {
            // Datagrams under four bytes are dropped without a log entry and never reach the
            // interpreter.
            if (args.Data == null || args.Data.RawData.Length < 4)
            {
                return;
            }

            var rawData = args.Data.RawData;

            try
            {
                List<TrackBase> tracks;
                // A false result means nothing is reported. Exceptions from the interpreter or
                // formatting fall to the catch, which logs them without rethrowing, so one bad
                // datagram does not stop later ones.
                if (!_cat10Interperter.AttemptToReadCat10(rawData, out tracks))
                {
                    return;
                }

                ReportMessage(ReceivedCat10, LogLevel.Info);

                foreach (var track in tracks)
                {
                    // Index {9} is Environment.NewLine, so each group lands on its own line;
                    // indices 10 to 12 follow it in the argument list.
                    var stringData = string.Format("Time  {0}{9}Lat {1:0.####} Long {2:0.####}{9}Position X {10:0.##} Y {11:0.##}{9}Track Status: {12}{9}Speed {3:0.##}, heading {4:0.##}{9}Classification {5}{9}Coasting {6}{9}Signal strength {7:0}{9}Tag {8}", track.RecordedTime, track.GeoCoordinates.GetLatitudeInDegrees(), track.GeoCoordinates.GetLongitudeInDegrees(), track.SpeedMps, track.DirectionDegrees, track.ClassificationType, track.IsCoasting, track.Strength, track.Tag, Environment.NewLine, track.Position.X, track.Position.Y, track.Status);
                    ReportIncomingData(stringData, MessageDataType.Track);

                }
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format(ParseCat10Error, ex.Message), LogLevel.Error);
            }
        }

        protected override void SetConnectionState(ConnectionState state)
        {
            // Settings fields stay editable only while Disconnected; any other state locks them.
            _uiSettings.SetEnabled(state == ConnectionState.Disconnected);
            base.SetConnectionState(state);
        }

        /// <summary>
        /// Routes host text by prefix: status texts go out as Alarm data, track texts as Track
        /// data, and anything else becomes an ordinary log entry at loglevel.
        /// </summary>
        public void ReportLogMessage(string message, LogLevel loglevel = LogLevel.Debug)
        {
            // The prefix is the interpreter's template text before its first '{', here "CAT-10
            // status received from: ".
            if (message.StartsWith(CAT10Interperter.StatusReceived.Substring(0, CAT10Interperter.StatusReceived.IndexOf("{", StringComparison.Ordinal))))
            {
                ReportIncomingData(message, MessageDataType.Alarm);
                return;
            }

            if (message.StartsWith(CAT10Interperter.TrackReceived.Substring(0, CAT10Interperter.TrackReceived.IndexOf("{", StringComparison.Ordinal))))
            {
                ReportIncomingData(message, MessageDataType.Track);
                return;
            }

            ReportMessage(message, loglevel);
        }

        public IPluginConfigCAT10 Config
        {
            get
            {
                // Each read builds a new config from the current settings, with an empty
                // source-position list.
                return new PluginConfig()
                {
                    CAT10SourcePositions = new List<SourcePosition>(),
                    SystemIdentificationCode = _settings.Sic,
                };
            }
        }

        /// <summary>
        /// Returns null for a null, empty or unknown type, or when building fails, in which case
        /// the error is logged.
        /// </summary>
        public override string GetMessageData(string msgType)
        {
            try
            {
                if (string.IsNullOrEmpty(msgType))
                {
                    return null;
                }

                switch (msgType)            
                {
                    case MsgTypeTrack:
                        var track = RandomTrack();
                        // Invariant culture keeps '.' as the decimal separator, so the XML casts
                        // in GetTrackData can read the text back on any machine culture.
                        return string.Format(CultureInfo.InvariantCulture, MsgTextTrack, track.ClassificationType, track.GeoCoordinates.GetLatitudeInDegrees(), track.GeoCoordinates.GetLongitudeInDegrees(), track.Position.X,
                            track.Position.Y, track.SpeedMps, track.DirectionDegrees, track.TrackId, track.IsCoasting, track.Strength, track.Status);
                        
                    case MsgTypeStatusAllGreen:
                        return MsgTextStatusAllGreen;

                    case MsgTypeStatusNoGo:
                        return MsgTextStatusNoGo;

                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                ReportMessage("Error creating Cat10 message: " + ex.Message, LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Builds a sample track with X and Y in [-2500, 2500): NextDouble 0.25 gives
        /// 0.25*5000-2500 = -1250. Speed falls in [0, 300) and direction in [0, 360).
        /// </summary>
        private static TrackBase RandomTrack()
        {
            var track = new TrackBase()
            {
                GeoCoordinates = new Coordinates(),
            };
            var random = new Random();

            track.Position = new Vector3
            {
                X = random.NextDouble() * 5000 - 2500,
                Y = random.NextDouble() * 5000 - 2500,
            };

            track.SetGlobalPosition(track.Position, 0, FrameworkGlobals.Origin);
            var classValues = Enum.GetValues(typeof(ClassificationTypes));
            track.ClassificationType = (ClassificationTypes)classValues.GetValue(random.Next(classValues.Length));
            track.SpeedMps = random.NextDouble() * 300;
            track.DirectionDegrees = random.NextDouble() * 360;
            // Radians from degrees; for example, 90 gives 90/180*π = π/2.
            track.DirectionRad = track.DirectionDegrees / 180 * Math.PI;
            track.RecordedTime = DateTime.UtcNow;
            // Every generated track is coasting, and Status is never set here.
            track.IsCoasting = true;
            track.TrackId = random.Next();
            // The upper bound is exclusive, so strength runs from 1 to 254.
            track.Strength = (uint)random.Next(1, 255);

            return track;
        }

        /// <summary>
        /// Returns false for null or empty text, or on any build or send exception (which is
        /// logged); returns true once SendData returns.
        /// </summary>
        public override bool SendMessage(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            try
            {
                RawMessageData rawData;
                switch (data)
                {
                    case MsgTextStatusNoGo:
                        // No-go sends the constructor's status bytes unchanged.
                        rawData = new RawMessageData(_cat10Constructor.BuildStatusMessage().ToArray());
                        break;
                    case MsgTextStatusAllGreen:
                        rawData = new RawMessageData(_cat10Constructor.BuildStatusMessage().ToArray());
                        // All-green is the same status message with its final byte set to 0.
                        rawData.RawData[rawData.RawData.Length - 1] = 0;
                        break;
                    default:
                        // Any other text is treated as Track XML; text that is neither a status
                        // string nor valid XML throws in XDocument.Parse and ends in the catch.
                        rawData = new RawMessageData(GetTrackData(data).ToArray());
                        break;
                }

                _udpClient.SendData(rawData);

                return true;
            }
            catch (Exception ex)
            {
                ReportMessage("Error creating Cat10 message: " + ex.Message, LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Reads every Track element, at any depth, back into a TrackBase; a missing attribute or
        /// an enum name that does not parse throws, which SendMessage catches. Latitude, longitude
        /// and direction convert from degrees to radians: 45 becomes 45*π/180 ≈ 0.7854.
        /// </summary>
        private List<byte> GetTrackData(string data)
        {
            XDocument doc = XDocument.Parse(data);
            List<ITrack> tracks = new List<ITrack>(doc.Descendants("Track").Select(c =>
            {
                return new TrackBase()
                {
                    ClassificationType = (ClassificationTypes)Enum.Parse(typeof(ClassificationTypes), (string)c.Attribute("Classification")),
                    GeoCoordinates = new Coordinates()
                    {
                        Latitude = (double)c.Attribute("Latitude") * Math.PI / 180,
                        Longitude = (double)c.Attribute("Longitude") * Math.PI / 180,
                    },
                    Position = new Vector3
                    {
                        X = (double)c.Attribute("PositionX"),
                        Y = (double)c.Attribute("PositionY"),
                    },
                    SpeedMps = (double)c.Attribute("Speed"),
                    DirectionDegrees = (double)c.Attribute("Direction"),
                    DirectionRad = (double)c.Attribute("Direction") * Math.PI / 180,
                    TrackId = (int)c.Attribute("TrackId"),
                    IsCoasting = (bool)c.Attribute("Coasting"),
                    Strength = (uint)c.Attribute("Strength"),
                    Status = (TrackStatus)Enum.Parse(typeof(TrackStatus), (string)c.Attribute("Status")),
                };
            }));

            return _cat10Constructor.BuildTrackMessage(ref tracks);
        }
    }
}
