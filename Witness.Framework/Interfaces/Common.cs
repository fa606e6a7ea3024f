using System;
using Witness.Framework.Core.Common;
using Witness.Framework.Interfaces.Enums;

namespace Witness.Framework.Interfaces.Common
{
    /// <summary>
    /// A position in metres: X east, Y north, Z up.
    /// </summary>
    public class Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// A geographic position; latitude and longitude are held in radians.
    /// </summary>
    public class Coordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public double GetLatitudeInDegrees()
        {
            return Latitude * 180 / Math.PI;
        }

        public double GetLongitudeInDegrees()
        {
            return Longitude * 180 / Math.PI;
        }
    }

    public class ThreatBase
    {
    }

    public interface IClock
    {
        DateTime UtcNow { get; }
    }

    public class TrackBase : ITrack
    {
        /// <summary>
        /// How long a track lives without an update, in milliseconds.
        /// </summary>
        private const int DefaultExpiryPeriod = 10000;

        public TrackBase()
        {
            GeoCoordinates = new Coordinates();
            Position = new Vector3();
            ExpiryPeriod = DefaultExpiryPeriod;
        }

        public Guid UniqueId { get; set; }
        public int TrackId { get; set; }
        public TrackStatus Status { get; set; }
        public TrackSourceType SourceType { get; set; }
        public ClassificationTypes ClassificationType { get; set; }
        public double ClassificationProbability { get; set; }
        public Coordinates GeoCoordinates { get; set; }
        public Vector3 Position { get; set; }
        public double SpeedMps { get; set; }
        public double DirectionRad { get; set; }
        public double DirectionDegrees { get; set; }
        public bool IsCoasting { get; set; }
        public int Coasts { get; set; }
        public uint Strength { get; set; }
        public uint AdjustedStrength { get { return Strength; } }
        public int ExpiryPeriod { get; set; }
        public ThreatBase Threat { get; set; }
        public DateTime RecordedTime { get; set; }
        public double AzimuthDegrees { get; set; }
        public double RangeMetres { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// Places the track RangeMetres from origin along AzimuthDegrees (clockwise from north) at
        /// the given height, and sets its latitude and longitude around the geographic origin.
        /// </summary>
        public void SetGlobalPosition(Vector3 origin, double height, Coordinates geoOrigin)
        {
            var azimuth = AzimuthDegrees * Math.PI / 180;
            Position = new Vector3
            {
                X = origin.X + RangeMetres * Math.Sin(azimuth),
                Y = origin.Y + RangeMetres * Math.Cos(azimuth),
                Z = height
            };
            GeoCoordinates = GeoUtility.ToCoordinates(Position, geoOrigin);
        }
    }
}
