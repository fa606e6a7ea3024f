using Witness.Framework.Interfaces.Enums;

namespace Witness.Framework.Interfaces.EventArgs
{
    /// <summary>
    /// A log message and its level, as plug-ins and servers report them.
    /// </summary>
    public class OnTextMessageEventArgs : System.EventArgs
    {
        public OnTextMessageEventArgs(string message, LogLevel level, bool persist)
        {
            Message = message;
            MessageLogLevel = level;
        }

        public string Message { get; private set; }
        public LogLevel MessageLogLevel { get; private set; }
    }

    /// <summary>
    /// Data sent or received by a plug-in, shown in the message log.
    /// </summary>
    public class OnMessageDataEventArgs : System.EventArgs
    {
        public OnMessageDataEventArgs(string text, MessageDataType type)
        {
            Text = text;
            MessageType = type;
        }

        public string Text { get; private set; }
        public MessageDataType MessageType { get; private set; }
    }

    public class OnConnectionStateChangeEventArgs : System.EventArgs
    {
        public OnConnectionStateChangeEventArgs(ConnectionState state)
        {
            State = state;
        }

        public ConnectionState State { get; private set; }
    }

    public class OnNewTrackEventArgs : System.EventArgs
    {
        public OnNewTrackEventArgs(ITrack track)
        {
            Track = track;
        }

        public ITrack Track { get; private set; }
    }
}
