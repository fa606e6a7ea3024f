using System;
using System.Text;

namespace Witness.Plugin.ICD001Interface
{
    /// <summary>
    /// One ICD001 message: a header of the message type and the body length, each a big-endian
    /// 32-bit integer, then the body.
    /// </summary>
    public class ICDMessage
    {
        public const int HeaderLength = 8;

        /// <summary>
        /// The longest body accepted from a header.
        /// </summary>
        private const int MaxMessageLength = 16 * 1024 * 1024;

        public enum MessageTypes
        {
            String = 1,
            Heartbeat = 2
        }

        /// <summary>
        /// A String message with the text as its UTF-8 body.
        /// </summary>
        public ICDMessage(string text)
        {
            MessageType = MessageTypes.String;
            Message = Encoding.UTF8.GetBytes(text);
            MessageLength = Message.Length;
        }

        /// <summary>
        /// A message read from received bytes: the header, and the body when the bytes hold it.
        /// </summary>
        public ICDMessage(byte[] data)
        {
            MessageType = (MessageTypes)ReadInt32(data, 0);
            MessageLength = ReadInt32(data, 4);
            Message = new byte[0];
            if (MessageLength > 0 && data.Length >= HeaderLength + MessageLength)
            {
                Message = new byte[MessageLength];
                Buffer.BlockCopy(data, HeaderLength, Message, 0, MessageLength);
            }
        }

        public MessageTypes MessageType { get; set; }

        public int MessageLength { get; private set; }

        public byte[] Message { get; private set; }

        public bool IsValid
        {
            get { return Enum.IsDefined(typeof(MessageTypes), MessageType) && MessageLength >= 0 && MessageLength <= MaxMessageLength; }
        }

        public byte[] TotalBytes()
        {
            var bytes = new byte[HeaderLength + Message.Length];
            WriteInt32(bytes, 0, (int)MessageType);
            WriteInt32(bytes, 4, Message.Length);
            Buffer.BlockCopy(Message, 0, bytes, HeaderLength, Message.Length);
            return bytes;
        }

        private static int ReadInt32(byte[] data, int index)
        {
            return data[index] << 24 | data[index + 1] << 16 | data[index + 2] << 8 | data[index + 3];
        }

        private static void WriteInt32(byte[] data, int index, int value)
        {
            data[index] = (byte)(value >> 24);
            data[index + 1] = (byte)(value >> 16);
            data[index + 2] = (byte)(value >> 8);
            data[index + 3] = (byte)value;
        }
    }
}
