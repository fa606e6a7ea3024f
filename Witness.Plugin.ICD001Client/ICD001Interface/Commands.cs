using System;

namespace Witness.Plugin.ICD001Interface.Commands
{
    public enum TrackerCommandType
    {
        Move,
        ShowTracks,
        HideTracks
    }

    public enum CameraCommandType
    {
        ClearActiveTarget
    }

    /// <summary>
    /// A command to the tracker.
    /// </summary>
    public class TrackerCommand
    {
        public TrackerCommandType CommandType { get; set; }
        public TrackerCommandPayloadMove Payload { get; set; }
    }

    public class TrackerCommandPayloadMove
    {
    }

    /// <summary>
    /// A command about one track.
    /// </summary>
    public class TrackCommand
    {
        public DateTime MsgTimeStamp { get; set; }
        public Guid UniqueId { get; set; }
        public TrackCommandPayloadUpdate Payload { get; set; }
    }

    public class TrackCommandPayloadUpdate
    {
    }

    /// <summary>
    /// A command to the camera.
    /// </summary>
    public class CameraCommand
    {
        public CameraCommandType CommandType { get; set; }
    }
}
