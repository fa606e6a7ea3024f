using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Linq;
using Witness.Canary.Client;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;
using Witness.Plugin.CAT10;
using Xunit;

namespace Witness.Tests
{
    /// <summary>
    /// CAT10Client loaded by CanaryClientPluginServer as the client loads it, connected on
    /// loopback broadcast with SIC 3.
    /// </summary>
    public class Cat10ClientTests : IDisposable
    {
        private const int Port = 41201;
        private readonly CanaryClientPluginServer _server = new CanaryClientPluginServer();
        private readonly List<string> _messages = new List<string>();
        private readonly BlockingCollection<OnMessageDataEventArgs> _data = new BlockingCollection<OnMessageDataEventArgs>();
        private readonly UdpClient _peer = new UdpClient();
        private readonly ICanaryClientPlugin _plugin;

        public Cat10ClientTests()
        {
            _server.OnReportMessage += (s, e) => { lock (_messages) _messages.Add(e.Message); };
            _server.OnNewDataMessage += (s, e) => _data.Add(e);
            _server.LoadModules();
            _plugin = _server.StartModule("CAT10Client");

            // The settings are typed into the plug-in's settings control, whose bindings work once
            // it is created (as in the window). Never connect on the default group address.
            var settings = (Control)_plugin.SettingsControl;
            settings.CreateControl();
            foreach (var field in new[] { "TxtIPAddress=127.255.255.255", "TxtPort=" + Port, "TxtSic=3" })
            {
                var box = settings.Controls[field.Split('=')[0]];
                box.Text = field.Split('=')[1];
                Assert.True(box.DataBindings["Text"].IsBinding);
                box.DataBindings["Text"].WriteValue();
            }
            _plugin.Connect();

            _peer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _peer.EnableBroadcast = true;
            _peer.Client.Bind(new IPEndPoint(IPAddress.Any, Port));
            _peer.Client.ReceiveTimeout = 3000;
        }

        [Fact]
        public void SentTrackReportIsDecodedToTheSameValues()
        {
            var text = _plugin.GetMessageData("Track Report");
            var sent = XElement.Parse(text);

            Assert.True(_plugin.SendMessage(text));

            var sender = new IPEndPoint(IPAddress.Any, 0);
            Assert.True(new CAT10Interperter(new Cat10TestHost(9)).AttemptToReadCat10(_peer.Receive(ref sender), out var tracks));
            var track = tracks.Single();
            Assert.Equal((double)sent.Attribute("Latitude"), track.GeoCoordinates.GetLatitudeInDegrees(), 1e-6);
            Assert.Equal((double)sent.Attribute("Longitude"), track.GeoCoordinates.GetLongitudeInDegrees(), 1e-6);
            Assert.Equal((double)sent.Attribute("Speed"), track.SpeedMps, 0.23);
            Assert.Equal((double)sent.Attribute("Direction"), track.DirectionDegrees, 0.01);
            Assert.Equal(bool.Parse((string)sent.Attribute("Coasting")), track.IsCoasting);
            Assert.Equal((uint)sent.Attribute("Strength"), track.Strength);
            var id = (string)sent.Attribute("TrackId");
            Assert.Equal(id.Substring(Math.Max(0, id.Length - 8)), track.Tag);
        }

        [Theory]
        [InlineData("track", MessageDataType.Track, "Lat -33.9 Long 151.2")]
        [InlineData("status", MessageDataType.Alarm, "CAT-10 status received from: 0,5 status:  No Go.")]
        public void ReceivedReportReachesTheDataEvent(string report, MessageDataType type, string text)
        {
            var message = report == "track"
                ? Cat10TestHost.Report(5, Cat10TestHost.Track(42, -33.9, 151.2))
                : new CAT10Constructor(new Cat10TestHost(5)).BuildStatusMessage().ToArray();

            _peer.Send(message, message.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), Port));

            for (var end = DateTime.UtcNow.AddSeconds(3); ;)
            {
                Assert.True(_data.TryTake(out var data, end - DateTime.UtcNow));
                if (data.Text.Contains(text)) { Assert.Equal(type, data.MessageType); break; }
            }
        }

        [Theory]
        [InlineData("<Track Latitude=\"north\" />")]
        [InlineData("Track")]
        public void BadTrackTextIsNotSent(string text)
        {
            Assert.False(_plugin.SendMessage(text));
            lock (_messages) Assert.Contains(_messages, m => m.StartsWith("Error creating Cat10 message: "));
        }

        public void Dispose()
        {
            _server.StopModule(_plugin);
            _peer.Close();
        }
    }
}
