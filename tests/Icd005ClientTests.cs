using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Witness.Canary.Client;
using Witness.Canary.Common.Interfaces;
using Xunit;

namespace Witness.Tests
{
    /// <summary>
    /// The ICD005 client over the serial device stand-in: the tests run under stubs/serial/device.sh,
    /// which links Port and DeviceEnd with socat and lets Mono open the pty.
    /// </summary>
    public class Icd005ClientTests : IDisposable
    {
        private const string Port = "/dev/ttyUSB9";
        private const string DeviceEnd = "/tmp/ttyDEV9";

        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> _incoming = new ConcurrentQueue<string>();
        private readonly CanaryClientPluginServer _server = new CanaryClientPluginServer();
        private readonly Form _form = new Form();
        private readonly ICanaryClientPlugin _plugin;

        public Icd005ClientTests()
        {
            _server.OnReportMessage += (s, e) => _log.Enqueue(e.MessageLogLevel + ": " + e.Message);
            _server.OnNewDataMessage += (s, e) => _incoming.Enqueue(e.Text);
            _server.LoadModules();
            _plugin = _server.StartModule("ICD005Client");
            _form.Controls.Add((Control)_plugin.SettingsControl);
            _form.Show();
        }

        public void Dispose()
        {
            _server.StopModule(_plugin);
            _form.Dispose();
        }

        /// <summary>Picks the port in the settings panel, as the user does before Connect.</summary>
        private void ChoosePort(string port)
        {
            ((ComboBox)((Control)_plugin.SettingsControl).Controls["CboCOMPort"]).SelectedItem = port;
            _form.ValidateChildren();
        }

        [Fact]
        public void SetContraflowSentReachesTheDevice()
        {
            ChoosePort(Port);
            _plugin.Connect();
            Assert.Contains("Info: Serial interface on /dev/ttyUSB9 started successfully.", _log);

            using (var device = File.Open(DeviceEnd, FileMode.Open, FileAccess.ReadWrite))
            {
                Assert.True(_plugin.SendMessage(_plugin.GetMessageData("Set-Contraflow")));
                var buffer = new byte[16];
                var count = 0;
                var reader = new Thread(() => count = device.Read(buffer, 0, buffer.Length)) { IsBackground = true };
                reader.Start();
                Assert.True(reader.Join(3000));
                Assert.Equal("100$", Encoding.ASCII.GetString(buffer, 0, count));
            }
        }

        [Fact]
        public void TwoMessagesTheDeviceWritesInOneBurstArriveAsTwo()
        {
            ChoosePort(Port);
            _plugin.Connect();

            using (var device = File.Open(DeviceEnd, FileMode.Open, FileAccess.ReadWrite))
            {
                var burst = Encoding.ASCII.GetBytes("ALARM 1$ALARM 2$");
                device.Write(burst, 0, burst.Length);
                device.Flush();
                SpinWait.SpinUntil(() => _incoming.Count >= 2, 3000);
            }
            Assert.Equal(new[] { "ALARM 1$", "ALARM 2$" }, _incoming);
        }

        [Fact]
        public void APortThatCannotOpenReportsTheError()
        {
            // The port is left at its default, COM1, which this machine does not have.
            _plugin.Connect();

            Assert.Contains("Info: Serial interface on COM1 failed to start.", _log);
            Assert.Contains("Error: No such file or directory", _log);
        }
    }
}
