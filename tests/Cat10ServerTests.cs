/*
 * This test class acts as the tracking server for the CAT-10 plug-in. It resolves the plug-in by
 * name from the plug-in assemblies, writes the plug-in's settings file into a temporary folder,
 * feeds it tracks by raising OnNewTrack, and collects the tracks handed back through SendTrack.
 * One broadcast socket on port 41101 receives the plug-in's reports, which a separate SIC 9
 * interpreter decodes, and the same socket sends reports from another SIC. Each test calls
 * StartPlugin first. Dispose stops the plug-in, closes the socket and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Enterprise;
using Witness.Framework.Interfaces;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;
using Witness.Plugin.CAT10;
using Xunit;

namespace Witness.Tests
{
    /// <summary>
    /// The CAT-10 plug-in created as its tracking server creates it, with this test as the server,
    /// on loopback broadcast.
    /// </summary>
    public class Cat10ServerTests : ICanaryPluginServer, IDisposable
    {
        private const int Port = 41101;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cat10-" + Guid.NewGuid());
        private readonly List<string> _messages = new List<string>();
        /// <summary>
        /// A test can wait with a timeout for each track handed over through SendTrack.
        /// </summary>
        private readonly BlockingCollection<ITrack> _handedOver = new BlockingCollection<ITrack>();
        private readonly UdpClient _peer = Cat10TestHost.BroadcastPeer(Port);
        private ICanaryPlugin _plugin;

        public class Parameter : IPluginParameter
        {
            public ICanaryPluginServer PluginServer { get; set; }
        }

        public event EventHandler<OnNewTrackEventArgs> OnNewTrack;

        /// <summary>
        /// The expected status text depends on this value, so a test sets it before StartPlugin.
        /// </summary>
        public bool IsPiccadillyConnected { get; set; }

        public void SendTrack(ITrack track)
        {
            _handedOver.Add(track);
        }

        private void StartPlugin(bool bufferTracks = false)
        {
            var container = new EnterpriseContainer();
            container.Initialise("Witness.Plugin.*.dll");
            container.RegisterType<IPluginParameter, Parameter>();
            // The parameter is registered as a type and as an instance holding this test, so the
            // resolved plug-in gets this test as its server.
            container.RegisterInstance(new Parameter { PluginServer = this });
            _plugin = container.Resolve<ICanaryPlugin>("CAT-10");
            // Adds are locked because Logged reads the list under the same lock while the plug-in
            // reports.
            _plugin.OnReportMessage += (s, e) => { lock (_messages) _messages.Add(e.Message); };

            // The settings file is read from the current folder.
            var config = new PluginConfig { TimerTick = 200, SystemIdentificationCode = 1, BufferTracks = bufferTracks };
            config.UdpServer.RemoteIPAddress = "127.255.255.255";
            config.UdpServer.Port = Port;
            Directory.CreateDirectory(_folder);
            // The file is named after the plug-in's UniqueId, so Start finds it in this folder.
            using (var writer = File.CreateText(Path.Combine(_folder, _plugin.UniqueId + ".xml")))
                new XmlSerializer(typeof(PluginConfig)).Serialize(writer, config);
            var current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(_folder);
            _plugin.Start();
            // The previous current folder is restored right after Start, so only that call sees
            // the temporary folder.
            Directory.SetCurrentDirectory(current);
        }

        /// <summary>Reads datagrams until one decodes to a track or to a logged status.</summary>
        private List<TrackBase> ReceiveUntil(Cat10TestHost reader, Func<List<TrackBase>, bool> done)
        {
            var interpreter = new CAT10Interperter(reader);
            var sender = new IPEndPoint(IPAddress.Any, 0);
            // Datagrams that fail done, such as status reports when a track is awaited, are
            // skipped. A silent plug-in ends in a receive timeout from the socket's 3-second
            // limit.
            for (var end = DateTime.UtcNow.AddSeconds(3); DateTime.UtcNow < end;)
            {
                // The return value is ignored, and only done decides whether to stop.
                interpreter.AttemptToReadCat10(_peer.Receive(ref sender), out var tracks);
                if (done(tracks)) return tracks;
            }
            throw new TimeoutException();
        }

        /// <summary>Waits a few seconds for the plug-in to report the text.</summary>
        private bool Logged(string text)
        {
            // The loop polls every 20 ms, taking the lock for each check.
            for (var end = DateTime.UtcNow.AddSeconds(3); DateTime.UtcNow < end; Thread.Sleep(20))
                lock (_messages) if (_messages.Contains(text)) return true;
            return false;
        }

        [Theory]
        [InlineData(false, "Sending CAT-10 report for track 7")]
        [InlineData(true, "Sending CAT-10 report for 1 buffered tracks")]
        public void NewTrackIsSentAsACat10TrackReport(bool bufferTracks, string log)
        {
            StartPlugin(bufferTracks);

            // The plug-in must broadcast this track either directly or from its buffer, and the
            // expected log line tells the two apart.
            OnNewTrack?.Invoke(this, new OnNewTrackEventArgs(Cat10TestHost.Track(7, 51.4779, -0.0015)));

            // Status datagrams decode to no tracks, so the wait passes over them until a track
            // report arrives.
            var track = ReceiveUntil(new Cat10TestHost(9), t => t.Count > 0).Single();
            Assert.Equal(51.4779, track.GeoCoordinates.GetLatitudeInDegrees(), 1e-6);
            Assert.Equal(-0.0015, track.GeoCoordinates.GetLongitudeInDegrees(), 1e-6);
            Assert.Equal("7", track.Tag);
            Assert.True(Logged(log));
        }

        [Fact]
        public void TrackWithoutUpdateIsClosedOnceAsDead()
        {
            StartPlugin();
            var track = Cat10TestHost.Track(7, 10, 20);
            // The 100 ms expiry is shorter than the 200 ms timer tick, so the track expires
            // without any further update.
            track.ExpiryPeriod = 100;

            OnNewTrack?.Invoke(this, new OnNewTrackEventArgs(track));

            // A closed track goes out as terminated, which a receiver reads as Free.
            ReceiveUntil(new Cat10TestHost(9), t => t.Any(x => x.Status == TrackStatus.Free));
            // The plug-in marks the same object it was given as Dead.
            Assert.Equal(TrackStatus.Dead, track.Status);
            Thread.Sleep(500);
            // After 500 ms, two or more further ticks, the close message must still have been
            // logged exactly once.
            lock (_messages) Assert.Single(_messages, "Sending CAT-10 report to close expired tracks");
        }

        [Theory]
        [InlineData(true, "CAT-10 status received from: 0,1 status:  All Green.")]
        [InlineData(false, "CAT-10 status received from: 0,1 status:  No Go.")]
        public void StatusReportGoesOutEachTick(bool connected, string status)
        {
            // The flag is set before Start, so the first status report already reflects it.
            IsPiccadillyConnected = connected;
            StartPlugin();

            var reader = new Cat10TestHost(9);
            // The reader host logs each status it decodes, so the wait ends at the first status
            // report.
            ReceiveUntil(reader, t => reader.Logs.Count > 0);

            // Connected gives All Green and disconnected gives No Go, sent under the plug-in's
            // configured code 1.
            Assert.Equal(status, reader.Logs.Single());
        }

        [Fact]
        public void TrackFromAnotherSenderIsHandedOverWithOneId()
        {
            StartPlugin();

            for (var i = 0; i < 2; i++)
            {
                // Both reports come from SIC 2 with track id 42; the second is one degree further
                // north and heads 270 degrees.
                var report = Cat10TestHost.Report(2, Cat10TestHost.Track(42, -33.9 + i, 151.2, 100, 270));
                _peer.Send(report, report.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), Port));
            }

            Assert.True(_handedOver.TryTake(out var first, 3000));
            Assert.True(_handedOver.TryTake(out var second, 3000));
            Assert.Equal(-33.9, first.GeoCoordinates.GetLatitudeInDegrees(), 1e-6);
            Assert.Equal(-32.9, second.GeoCoordinates.GetLatitudeInDegrees(), 1e-6);
            Assert.Equal(151.2, second.GeoCoordinates.GetLongitudeInDegrees(), 1e-6);
            Assert.Equal(100, second.SpeedMps, 0.23);
            // A heading of 270 degrees arrives as 3π/2 radians.
            Assert.Equal(3 * Math.PI / 2, second.DirectionRad, 1e-3);
            // Updates for one sender's track id must keep a single UniqueId.
            Assert.Equal(first.UniqueId, second.UniqueId);
        }

        public void Dispose()
        {
            // _plugin is null when StartPlugin did not get as far as resolving it.
            _plugin?.Stop();
            _peer.Close();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }
    }
}
