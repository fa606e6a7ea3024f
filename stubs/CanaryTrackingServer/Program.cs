// Stand-in for the Canary tracking server, which hosts the server plug-ins (such as CAT-10) and is
// not part of this project. It creates the "CAT-10" plug-in from the Witness.Plugin.*.dll files
// beside it, prints what the plug-in reports, raises OnNewTrack for each track line read from
// standard input ("trackId latitude longitude speedMps headingDeg", a live external track), prints
// each track the plug-in hands over through SendTrack, and stops the plug-in at the end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Common.Enterprise;
using Witness.Framework.Core;
using Witness.Framework.Core.Common;
using Witness.Framework.Interfaces;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;

namespace CanaryTrackingServer
{
    public class PluginParameter : IPluginParameter
    {
        public ICanaryPluginServer PluginServer { get; set; }
    }

    public class TrackingServer : ICanaryPluginServer
    {
        public event EventHandler<OnNewTrackEventArgs> OnNewTrack;

        // This stand-in counts itself as connected, so its status reports read All Green.
        public bool IsPiccadillyConnected
        {
            get { return true; }
        }

        public void SendTrack(ITrack track)
        {
            var tag = track is TrackBase t ? t.Tag : "";
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "Track handed over: id {0} lat {1:0.000000} lon {2:0.000000} speed {3:0.##} heading {4:0.##} tag {5} status {6}",
                track.UniqueId, track.GeoCoordinates.GetLatitudeInDegrees(), track.GeoCoordinates.GetLongitudeInDegrees(),
                track.SpeedMps, track.DirectionRad * 180 / Math.PI, tag, track.Status));
        }

        public void NewTrack(ITrack track)
        {
            OnNewTrack?.Invoke(this, new OnNewTrackEventArgs(track));
        }
    }

    internal static class Program
    {
        private static void Main()
        {
            var server = new TrackingServer();
            var container = new EnterpriseContainer();
            container.Initialise("Witness.Plugin.*.dll");
            container.RegisterType<IPluginParameter, PluginParameter>();
            container.RegisterInstance(new PluginParameter { PluginServer = server });
            var plugins = new List<ICanaryPlugin>();
            foreach (var name in container.ExportsOfType(typeof(ICanaryPlugin)))
            {
                var plugin = container.Resolve<ICanaryPlugin>(name);
                plugin.OnReportMessage += (s, e) => Console.WriteLine(e.MessageLogLevel + ": " + e.Message);
                plugins.Add(plugin);
            }
            Console.WriteLine(plugins.Count + " plug-in(s) loaded.");
            plugins.ForEach(p => p.Start());

            // Each track id keeps one UniqueId, so later lines update the same track.
            var ids = new Dictionary<int, Guid>();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                int trackId;
                double lat, lon, speed, heading;
                if (f.Length != 5 || !int.TryParse(f[0], out trackId) || !TryParse(f[1], out lat) ||
                    !TryParse(f[2], out lon) || !TryParse(f[3], out speed) || !TryParse(f[4], out heading))
                {
                    Console.WriteLine("Expected: trackId latitude longitude speedMps headingDeg");
                    continue;
                }
                if (!ids.ContainsKey(trackId)) ids[trackId] = Guid.NewGuid();
                server.NewTrack(new TrackBase
                {
                    UniqueId = ids[trackId], TrackId = trackId, Status = TrackStatus.Active,
                    SourceType = TrackSourceType.External, RecordedTime = DateTime.UtcNow,
                    GeoCoordinates = new Coordinates { Latitude = lat * Math.PI / 180, Longitude = lon * Math.PI / 180 },
                    Position = GeoUtility.FromLatLong(lat, lon, FrameworkGlobals.Origin),
                    SpeedMps = speed, DirectionDegrees = heading, DirectionRad = heading * Math.PI / 180
                });
            }
            plugins.ForEach(p => p.Stop());
        }

        private static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
