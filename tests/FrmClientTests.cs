using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Witness.Canary.Client;
using Witness.Framework.Interfaces.Enums;
using Xunit;

namespace Witness.Tests
{
    // The window as Program creates it, shown on the Xvfb display; its controls are found by name.
    public class FrmClientTests : IDisposable
    {
        private readonly FrmClient _form = new FrmClient();

        public FrmClientTests()
        {
            // DoEvents handles the messages queued by Show before the tests read controls.
            _form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        private T Field<T>(string name)
        {
            // Controls are private fields. A misspelt name makes GetField return null, and
            // GetValue then throws.
            return (T)typeof(FrmClient).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);
        }

        private void SelectPlugin(string name)
        {
            Field<ToolStripDropDownButton>("TdbPlugins").DropDownItems[name].PerformClick();
        }

        [Fact]
        public void ListsTheFourPlugins()
        {
            var names = Field<ToolStripDropDownButton>("TdbPlugins").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text);

            // Sorted first, so the menu order does not matter.
            Assert.Equal(new[] { "CAT10Client", "ICD001Client", "ICD002Client", "ICD005Client" }, names.OrderBy(n => n));
        }

        [Fact]
        public void SelectingAPluginShowsItsSettingsInPlaceOfTheLastOnes()
        {
            var panel = Field<Panel>("PnlSettings");

            SelectPlugin("ICD001Client");
            var first = panel.Controls[0];
            SelectPlugin("ICD002Client");

            // Exactly one control remains in the panel, and it is not the first plug-in's.
            Assert.NotSame(first, Assert.Single(panel.Controls.Cast<Control>()));
            Assert.Equal("Witness.Plugin.ICD002Client", panel.Controls[0].GetType().Namespace);
            Assert.Equal("ICD002Client", Field<ToolStripStatusLabel>("TslSelectedPlugin").Text);
        }

        [Fact]
        public void AMessagesItemFillsTheSendBox()
        {
            SelectPlugin("ICD005Client");

            Field<ToolStripDropDownButton>("TdbMessages").DropDownItems["Set-Contraflow"].PerformClick();

            Assert.Equal("100$", Field<TextBox>("TxtSendMsg").Text);
            Assert.Same(Field<TabPage>("TabSend"), Field<TabControl>("TabsMain").SelectedTab);
        }

        [Fact]
        public void TheFirstEntryAfterALogIsClearedIsColoured()
        {
            var server = Field<CanaryClientPluginServer>("_server");
            var log = Field<RichTextBox>("RtfLog");
            var messageLog = Field<RichTextBox>("RtfMessageLog");
            server.ReportIncomingData("before the clear", MessageDataType.Send);
            // Only five more characters fit, so the next entry overflows and the log is cleared
            // before that entry is written.
            log.MaxLength = log.TextLength + 5;
            messageLog.MaxLength = messageLog.TextLength + 5;

            server.ReportMessage("after the clear", LogLevel.Warning);
            server.ReportIncomingData("after the clear", MessageDataType.Receive);

            Assert.StartsWith("Warning:\tafter the clear", log.Text);
            Assert.StartsWith("after the clear", messageLog.Text);
            log.Select(0, 1);
            messageLog.Select(0, 1);
            Assert.Equal(Color.LawnGreen.ToArgb(), log.SelectionColor.ToArgb());
            Assert.Equal(Color.LawnGreen.ToArgb(), messageLog.SelectionColor.ToArgb());
        }

        [Fact]
        public void SaveLogWritesTheMessageLog()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var previous = Environment.CurrentDirectory;
            // The log is written to the current folder, so a fresh folder is made current.
            Environment.CurrentDirectory = folder;
            try
            {
                Field<CanaryClientPluginServer>("_server").ReportIncomingData("<Alarm Id=\"7\"/>", MessageDataType.Receive);
                Field<ToolStripButton>("TsbSaveLog").PerformClick();

                string[] files = { };
                // The file may appear after the click returns. This polls for up to 50 × 100 ms =
                // 5 s.
                for (var i = 0; i < 50 && files.Length == 0; i++)
                {
                    Thread.Sleep(100);
                    files = Directory.GetFiles(folder, "Message-log-*.txt");
                }
                // A further 100 ms lets the writer finish before the file is read.
                Thread.Sleep(100);
                Assert.Equal(Field<RichTextBox>("RtfMessageLog").Text, File.ReadAllText(Assert.Single(files)));
                Assert.Contains("<Alarm Id=\"7\"/>", File.ReadAllText(files[0]));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
