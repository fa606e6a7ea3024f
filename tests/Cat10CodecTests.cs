/*
 * Cat10TestHost serves as the host for CAT10Constructor and CAT10Interperter: it holds a SIC and
 * collects the logged lines. Its helpers build a TrackBase from degrees, encode one track as a
 * report, and open a broadcast listening socket. Cat10CodecTests encodes with a SIC 2 host and
 * decodes with its own SIC 9 host. It checks that values survive the round trip, that the speed
 * unit shows in the raw bytes, and that test or provisional reports are dropped. It also checks
 * that a freed track loses its id, and that malformed input yields no tracks and logs an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Witness.Framework.Interfaces;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;
using Witness.Plugin.CAT10;
using Xunit;

namespace Witness.Tests
{
    /// <summary>
    /// A host of the CAT-10 constructor and interpreter with its own SIC; keeps what they log.
    /// </summary>
    public class Cat10TestHost : ICAT10HostPlugin
    {
        public readonly List<string> Logs = new List<string>();

        public Cat10TestHost(int sic)
        {
            Config = new PluginConfig { SystemIdentificationCode = sic };
        }

        public IPluginConfigCAT10 Config { get; private set; }

        public void ReportLogMessage(string message, LogLevel loglevel = LogLevel.Info)
        {
            // Each entry is added under a lock on the list itself.
            lock (Logs) Logs.Add(message);
        }

        public static TrackBase Track(int id, double lat, double lon, double speed = 12, double heading = 90,
            uint strength = 100, bool coasting = false, TrackStatus status = TrackStatus.Active,
            ClassificationTypes type = ClassificationTypes.Unknown)
        {
            // Degrees are converted to radians for the coordinates and the heading. The defaults
            // give an active, unknown track moving east (90 degrees) at 12 m/s with strength 100.
            return new TrackBase
            {
                UniqueId = Guid.NewGuid(), TrackId = id, Status = status, ClassificationType = type,
                GeoCoordinates = new Coordinates { Latitude = lat * Math.PI / 180, Longitude = lon * Math.PI / 180 },
                SpeedMps = speed, DirectionRad = heading * Math.PI / 180, Strength = strength, IsCoasting = coasting
            };
        }

        /// <summary>A socket that hears the loopback broadcasts on the port, beside the plug-in.</summary>
        public static UdpClient BroadcastPeer(int port)
        {
            var peer = new UdpClient();
            // ReuseAddress lets this socket bind the same port as a plug-in's socket on the same
            // machine.
            peer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            peer.EnableBroadcast = true;
            peer.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            // A 3-second receive timeout makes a missing datagram throw instead of blocking the
            // test.
            peer.Client.ReceiveTimeout = 3000;
            return peer;
        }

        public static byte[] Report(int sic, TrackBase track)
        {
            var tracks = new List<ITrack> { track };
            // The one-track list is passed by ref as BuildTrackMessage requires, and the returned
            // bytes are copied into an array.
            return new CAT10Constructor(new Cat10TestHost(sic)).BuildTrackMessage(ref tracks).ToArray();
        }
    }

    public class Cat10CodecTests
    {
        private readonly Cat10TestHost _host = new Cat10TestHost(9);
        private readonly CAT10Interperter _reader;

        public Cat10CodecTests()
        {
            _reader = new CAT10Interperter(_host);
        }

        private List<TrackBase> Read(byte[] message)
        {
            // The test fails if the interpreter rejects the message; an empty track list still
            // passes.
            Assert.True(_reader.AttemptToReadCat10(message, out var tracks));
            return tracks;
        }

        [Theory]
        [InlineData(51.4779, -0.0015, 12.5, 90, 7, 200u, true, "7")]
        [InlineData(-33.9, 151.2, 250, 359.5, 123456789, 255u, false, "23456789")]
        public void TrackReportDecodesToTheSameValues(double lat, double lon, double speed, double heading,
            int id, uint strength, bool coasting, string tag)
        {
            // The track is encoded with SIC 2 and decoded by the test's SIC 9 host.
            var track = Read(Cat10TestHost.Report(2, Cat10TestHost.Track(id, lat, lon, speed, heading, strength, coasting))).Single();

            Assert.Equal(lat, track.GeoCoordinates.GetLatitudeInDegrees(), 1e-6);
            Assert.Equal(lon, track.GeoCoordinates.GetLongitudeInDegrees(), 1e-6);
            // Decoded speed and direction may fall below the input by up to one encoding step but
            // must never exceed it.
            Assert.InRange(track.SpeedMps, speed - 0.23, speed);
            Assert.InRange(track.DirectionDegrees, heading - 0.01, heading);
            // Id 7 stays "7", and 123456789 keeps only its last eight digits, "23456789".
            Assert.Equal(tag, track.Tag);
            Assert.Equal(strength, track.Strength);
            Assert.Equal(coasting, track.IsCoasting);
        }

        [Fact]
        public void GroundSpeedIsSentInUnitsOfTwoToTheMinus14NauticalMilesPerSecond()
        {
            // 1852 m/s is 1 NM/s, 2^14 units. Header 3, FSPEC 4, source 2, message type 1,
            // descriptor 1, time 3, WGS 8, polar and Cartesian position 4 each: the item is at 30.
            var message = Cat10TestHost.Report(2, Cat10TestHost.Track(7, 10, 20, speed: 1852, heading: 0));

            // 1852 m/s is 1 NM/s, which is 16384 units, written big-endian as 0x40 0x00; with a
            // heading of 0 the next two bytes are zero.
            Assert.Equal(new byte[] { 0x40, 0, 0, 0 }, message.Skip(30).Take(4));
            Assert.Equal(1852, Read(message).Single().SpeedMps, 6);
        }

        [Theory]
        [InlineData(0x80)]
        [InlineData(0x40)]
        public void TestOrProvisionalReportIsIgnored(byte flag)
        {
            var message = Cat10TestHost.Report(2, Cat10TestHost.Track(7, 10, 20, type: ClassificationTypes.FriendlyAir));
            // Header 3, FSPEC 4, source 2, message type 1, descriptor: its second byte is at 11.
            message[11] |= flag;

            Assert.Empty(Read(message));
            Assert.Contains("Ignoring CAT-10 provisional or test message.", _host.Logs);
        }

        [Fact]
        public void FreeTrackDropsItsId()
        {
            var first = Read(Cat10TestHost.Report(2, Cat10TestHost.Track(7, 10, 20))).Single();
            var free = Read(Cat10TestHost.Report(2, Cat10TestHost.Track(7, 10, 20, status: TrackStatus.Deleted))).Single();
            var after = Read(Cat10TestHost.Report(2, Cat10TestHost.Track(7, 10, 20))).Single();

            // A Deleted track decodes as Free and keeps its UniqueId, and the next report with id
            // 7 from the same SIC gets a new UniqueId.
            Assert.Equal(TrackStatus.Free, free.Status);
            Assert.Equal(first.UniqueId, free.UniqueId);
            Assert.NotEqual(first.UniqueId, after.UniqueId);
        }

        [Theory]
        // Five FSPEC octets, each saying another follows.
        [InlineData("0A0008FFFFFFFFFF", "FSPEC read error.")]
        // Source and a position item that ends after 3 of its 8 bytes.
        [InlineData("0A0014880005123456", "Insufficient WGS coordinate segment size")]
        public void BrokenMessageEndsParsingWithoutAThrow(string hex, string error)
        {
            // The hex string is read two characters at a time, each pair becoming one byte.
            var message = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

            // Parsing stops at the error without throwing: no tracks come back, and the reason is
            // logged after the fixed prefix.
            Assert.Empty(Read(message));
            Assert.Contains("CAT-10 chunk parsing stopping on Error: " + error, _host.Logs);
        }
    }
}
