using System.Linq;
using System.Text;
using Witness.Framework.Interfaces.Enums;
using Witness.Plugin.ICD002Client;
using Xunit;

namespace Witness.Tests
{
    public class Icd002ClientTests : ClientPluginTest
    {
        private const int Port = 43511;
        private readonly PluginSettingsWrapper _settings;

        public Icd002ClientTests() : base("ICD002Client")
        {
            _settings = Settings<PluginSettingsWrapper>();
            _settings.IPAddress = "127.0.0.1";
            _settings.Port = Port;
        }

        [Theory]
        [InlineData("Alarm-Accepted", "AlarmAcceptedReport")]
        [InlineData("Alarm-Acknowledge", "AcknowledgmentReport")]
        public void AReportSentArrivesWithItsLengthHeader(string messageType, string report)
        {
            using (var peer = ConnectTo(Plugin, Port))
            {
                Assert.Equal(new[] { ConnectionState.Connecting, ConnectionState.Connected }, States.ToArray());
                var xml = Plugin.GetMessageData(messageType);
                Assert.Contains("<" + report, xml);

                Assert.True(Plugin.SendMessage(xml));

                var length = BigEndian(Read(peer.GetStream(), 4), 0);
                Assert.Equal(Encoding.UTF8.GetByteCount(xml), length);
                Assert.Equal(xml, Encoding.UTF8.GetString(Read(peer.GetStream(), length)));
            }
        }

        [Theory]
        [InlineData("<Alarm Id=\"7\" />", MessageDataType.IncomingMessage)]
        [InlineData("", MessageDataType.Notification)] // length 0: a heartbeat
        public void AMessageReceivedReachesTheDataEvent(string text, MessageDataType expectedType)
        {
            using (var peer = ConnectTo(Plugin, Port))
            {
                var body = Encoding.UTF8.GetBytes(text);
                var frame = BigEndian(body.Length).Concat(body).ToArray();
                peer.GetStream().Write(frame, 0, frame.Length);

                var data = Next(Data, d => true);
                Assert.Equal(text == "" ? "Heartbeat received." : text, data.Text);
                Assert.Equal(expectedType, data.MessageType);
            }
        }

        [Fact]
        public void HeartbeatTogglesHeartbeatsSentEveryInterval()
        {
            _settings.HeartbeatInterval = 100;
            using (var peer = ConnectTo(Plugin, Port))
            {
                Assert.Null(Plugin.GetMessageData("Heartbeat"));
                Assert.Equal(new byte[8], Read(peer.GetStream(), 8));

                Plugin.GetMessageData("Heartbeat");
                Next(Messages, m => m == "Heartbeat message deactivated.");
            }
        }

        [Fact]
        public void ThePeerClosingDisconnects()
        {
            ConnectTo(Plugin, Port).Close();

            Next(States, s => s == ConnectionState.Disconnected);
            Assert.False(Plugin.SendMessage("<a/>"));
        }

        [Fact]
        public void ConnectingWhereNothingListensFails()
        {
            _settings.Port = 43519;

            Plugin.Connect();

            Assert.Contains(Messages, m => m.StartsWith("Client connection failed: "));
            Assert.Equal(new[] { ConnectionState.Connecting, ConnectionState.Disconnected }, States.ToArray());
        }
    }
}
