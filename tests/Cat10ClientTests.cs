/*
 * Runs CAT10Client through the client plug-in host, which configures it through its settings
 * control, and checks traffic in both directions over loopback broadcast. A track report that the
 * plug-in sends is decoded by a separate interpreter. A track or status report sent by a peer
 * socket must reach the data items as a Track or an Alarm. Malformed track text must be refused,
 * with an error logged. Each test connects in the constructor, and Dispose disposes the base
 * before it closes the peer.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Linq;
using Witness.Framework.Interfaces.Enums;
using Witness.Plugin.CAT10;
using Xunit;

namespace Witness.Tests
{
    /// <summary>
    /// CAT10Client loaded by CanaryClientPluginServer as the client loads it, connected on
    /// loopback broadcast with SIC 3.
    /// </summary>
    public class Cat10ClientTests : ClientPluginTest
    {
        private const int Port = 41201;
        private readonly UdpClient _peer;

        public Cat10ClientTests() : base("CAT10Client")
        {
            // The settings are typed into the plug-in's settings control, whose bindings work once
            // it is created (as in the window). Never connect on the default group address.
            var settings = (Control)Plugin.SettingsControl;
            settings.CreateControl();
            foreach (var field in new[] { "TxtIPAddress=127.255.255.255", "TxtPort=" + Port, "TxtSic=3" })
            {
                // Each entry is split at '=' into a control name and its text; for example,
                // "TxtPort=41201" sets TxtPort to 41201.
                var box = settings.Controls[field.Split('=')[0]];
                box.Text = field.Split('=')[1];
                Assert.True(box.DataBindings["Text"].IsBinding);
                // WriteValue pushes the typed text into the bound settings straight away, so
                // Connect sees all three values.
                box.DataBindings["Text"].WriteValue();
            }
            Plugin.Connect();

            // The peer binds the same port with ReuseAddress, so it hears what the plug-in
            // broadcasts.
            _peer = Cat10TestHost.BroadcastPeer(Port);
        }

        [Fact]
        public void SentTrackReportIsDecodedToTheSameValues()
        {
            var text = Plugin.GetMessageData("Track Report");
            var sent = XElement.Parse(text);

            Assert.True(Plugin.SendMessage(text));

            var sender = new IPEndPoint(IPAddress.Any, 0);
            // The decoder has its own host with SIC 9, which is distinct from the plug-in's 3.
            Assert.True(new CAT10Interperter(new Cat10TestHost(9)).AttemptToReadCat10(_peer.Receive(ref sender), out var tracks));
            var track = tracks.Single();
            Assert.Equal((double)sent.Attribute("Latitude"), track.GeoCoordinates.GetLatitudeInDegrees(), 1e-6);
            Assert.Equal((double)sent.Attribute("Longitude"), track.GeoCoordinates.GetLongitudeInDegrees(), 1e-6);
            // One unit of encoded speed is 1852/16384 m/s, about 0.113 m/s, so a tolerance of 0.23
            // allows about two units.
            Assert.Equal((double)sent.Attribute("Speed"), track.SpeedMps, 0.23);
            Assert.Equal((double)sent.Attribute("Direction"), track.DirectionDegrees, 0.01);
            Assert.Equal(bool.Parse((string)sent.Attribute("Coasting")), track.IsCoasting);
            Assert.Equal((uint)sent.Attribute("Strength"), track.Strength);
            var id = (string)sent.Attribute("TrackId");
            // The tag keeps only the last eight characters of the track id, or the whole id when
            // it is shorter.
            Assert.Equal(id.Substring(Math.Max(0, id.Length - 8)), track.Tag);
        }

        [Theory]
        [InlineData("track", MessageDataType.Track, "Lat -33.9 Long 151.2")]
        [InlineData("status", MessageDataType.Alarm, "CAT-10 status received from: 0,5 status:  No Go.")]
        public void ReceivedReportReachesTheDataEvent(string report, MessageDataType type, string text)
        {
            // Both messages are built with SIC 5, so they look like another sender's reports.
            var message = report == "track"
                ? Cat10TestHost.Report(5, Cat10TestHost.Track(42, -33.9, 151.2))
                : new CAT10Constructor(new Cat10TestHost(5)).BuildStatusMessage().ToArray();

            _peer.Send(message, message.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), Port));

            // Next picks the first data item whose text holds the expected words, and its type
            // must be Track for the report or Alarm for the No Go status.
            Assert.Equal(type, Next(Data, d => d.Text.Contains(text)).MessageType);
        }

        [Theory]
        [InlineData("<Track Latitude=\"north\" />")]
        [InlineData("Track")]
        public void BadTrackTextIsNotSent(string text)
        {
            // Text that is not XML and an unparsable attribute must both make SendMessage return
            // false and log the error prefix.
            Assert.False(Plugin.SendMessage(text));
            Assert.Contains(Messages, m => m.StartsWith("Error creating Cat10 message: "));
        }

        public override void Dispose()
        {
            base.Dispose();
            _peer.Close();
        }
    }
}
