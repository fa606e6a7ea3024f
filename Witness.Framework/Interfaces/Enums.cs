namespace Witness.Framework.Interfaces.Enums
{
    public enum LogLevel
    {
        Debug,
        Verbose,
        Info,
        Information,
        Message,
        Status,
        Warning,
        Error,
        Critical
    }

    /// <summary>
    /// The tests show a track closed for lack of updates set to Dead, and a Deleted track read back
    /// by a CAT-10 receiver as Free.
    /// </summary>
    public enum TrackStatus
    {
        Unknown,
        New,
        InitialisingTrack,
        Active,
        Free,
        Dead,
        Deleted
    }

    public enum TrackSourceType
    {
        External,
        ASTERIX
    }

    public enum ClassificationTypes
    {
        Unknown,
        Ground,
        Fixed,
        FriendlyAir,
        Foe
    }

    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }

    public enum MessageDataType
    {
        Send,
        Receive,
        Track,
        Alarm,
        String,
        Heartbeat,
        IncomingMessage,
        Notification,
        Message
    }
}
