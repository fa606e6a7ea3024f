using System;
using Witness.Framework.Interfaces.Common;
using Witness.Framework.Interfaces.Enums;

namespace Witness.Framework.Interfaces
{
    public interface ITrack
    {
        Guid UniqueId { get; }
        int TrackId { get; }
        TrackStatus Status { get; set; }
        TrackSourceType SourceType { get; }
        ClassificationTypes ClassificationType { get; }
        /// <summary>Latitude and longitude in radians.</summary>
        Coordinates GeoCoordinates { get; }
        /// <summary>Metres east (X) and north (Y) of the origin.</summary>
        Vector3 Position { get; }
        double SpeedMps { get; }
        double DirectionRad { get; }
        bool IsCoasting { get; }
        int Coasts { get; }
        /// <summary>The signal strength that is reported for the track.</summary>
        uint AdjustedStrength { get; }
        /// <summary>Milliseconds without an update after which the track has expired.</summary>
        int ExpiryPeriod { get; }
    }
}
