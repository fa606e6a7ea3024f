/*
 * Hosts one client plugin at a time, picked from those the plugin server loads, and shows its
 * traffic in two colour-coded logs: the activity log and the data message log. Server and plugin
 * events can arrive on other threads, so LogMsg, LogDataMsg and the connection-state handler
 * marshal their UI work through BeginInvoke. The field _currentPlugin is set by the plugin menu,
 * and the Connect, Disconnect, Send and message-menu actions act on it. Saving copies the message
 * log text on the UI thread, then writes it to a file from a pool thread under _lockFile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Witness.Canary.Common.Interfaces;
using Witness.Framework.Interfaces.Enums;
using Witness.Framework.Interfaces.EventArgs;

namespace Witness.Canary.Client
{
    public partial class FrmClient : Form {
        private readonly ICanaryClientPluginServer _server;
        /// <summary>
        /// Makes saves queued on different pool threads write their files one at a time.
        /// </summary>
        private readonly object _lockFile = new object();
        // The number of lines that are displayed in the richtextbox for the log.
        private const int MaxLogLines = 6000;
        /// <summary>
        /// Stays null until a plugin is chosen and is replaced on each later choice, so each button
        /// handler must check it before use.
        /// </summary>
        private ICanaryClientPlugin _currentPlugin;

        public FrmClient() {
            InitializeComponent();

            // The server events are subscribed before LoadModules so that events raised during
            // loading still reach this form.
            FormClosing += CloseFormHandler;
            _server = new CanaryClientPluginServer();
            _server.OnReportMessage += ReportMessageHandler;
            _server.OnPluginsLoaded += PluginsLoadedHandler;
            _server.OnNewDataMessage += NewDataMessageHandler;
            _server.LoadModules();


            TdbPlugins.DropDownItemClicked += PluginOptionSelectedHandler;
            TdbClearLogs.DropDownItemClicked += ClearLogsHandler;
            TdbMessages.DropDownItemClicked += OutgoingMessageClickHandler;
            CmdConnect.Click += ConnectHandler;
            CmdDisconnect.Click += DisconnectHandler;
            TsbPauseMessages.Click += PauseMessageHandler;
            CmdClose.Click += CloseApplicationHandler;
            CmdSend.Click += SendMessageHandler;
            TsbSaveLog.Click += SaveLogHandler;

            TslVersion.Text = Application.ProductVersion;
        }

        /// <summary>
        /// Connect runs on a pool thread. The buttons do not change here but in
        /// PluginConnectionStateChangedHandler, once the plugin reports a new state.
        /// </summary>
        private void ConnectHandler(object sender, EventArgs e) {
            if (_currentPlugin != null) {
                // Method content can take a while, so don't wait here.
                ThreadPool.QueueUserWorkItem(ConnectAsync);
            } else {
                LogMsg("Please select a client plugin first and enter the necessary communication settings.", LogLevel.Warning);
            }
        }

        private void ConnectAsync(object state) {
            _currentPlugin.Connect();
        }

        /// <summary>
        /// Unlike Connect, this runs on the UI thread, so the form stays unresponsive until the
        /// plugin returns.
        /// </summary>
        private void DisconnectHandler(object sender, EventArgs e) {
            if (_currentPlugin != null) {
                _currentPlugin.Disconnect();
            }
        }

        /// <summary>
        /// Dispatches on the clicked item's Name, which must match the designer names. An unknown
        /// name leaves msg empty, so nothing is logged. The "outgoing" choice clears the compose
        /// box.
        /// </summary>
        private void ClearLogsHandler(object sender, ToolStripItemClickedEventArgs e) {
            var msg = "";
            switch (e.ClickedItem.Name) {
                case "TsmClearActivityLog":
                    RtfLog.Clear();
                    msg = "Activity log cleared.";
                    break;
                case "TsmClearMsgLog":
                    RtfMessageLog.Clear();
                    msg = "Message log cleared.";
                    break;
                case "TsmClearSendLog":
                    TxtSendMsg.Clear();
                    msg = "Outgoing messages cleared.";
                    break;
            }
            if (!string.IsNullOrEmpty(msg)) {
                LogMsg(msg, LogLevel.Warning);
            }
        }

        /// <summary>
        /// Item names are the plugin's message type strings, added in PluginOptionSelectedHandler.
        /// A null result becomes empty text, and the view moves to the Send tab only when there is
        /// text to show.
        /// </summary>
        private void OutgoingMessageClickHandler(object sender, ToolStripItemClickedEventArgs e) {
            TxtSendMsg.Text = _currentPlugin.GetMessageData(e.ClickedItem.Name) ?? "";
            if (TxtSendMsg.TextLength > 0) {
                TabsMain.SelectedTab = TabSend;
            }
        }

        /// <summary>
        /// CheckOnClick has already flipped Checked before Click fires, so Checked holds the new
        /// state. LogDataMsg reads the same flag and drops data messages while it is set.
        /// </summary>
        private void PauseMessageHandler(object sender, EventArgs e) {
            if (TsbPauseMessages.Checked) {
                LogMsg("Message log paused. Incoming messages will now be discarded.", LogLevel.Error);
            } else {
                LogMsg("Message log resumed.", LogLevel.Warning);
            }
        }

        private void SendMessageHandler(object sender, EventArgs e) {
            if (_currentPlugin == null || string.IsNullOrEmpty(TxtSendMsg.Text)) {
                return;
            }

            // The compose box is cleared only on success, so a failed message stays in place to
            // retry.
            if (_currentPlugin.SendMessage(TxtSendMsg.Text)) {
                LogMsg("Sent message successfully.", LogLevel.Warning);
                TxtSendMsg.Clear();
            } else {
                LogMsg("Failed to send message. Check log for errors.", LogLevel.Error);
            }
        }

        /// <summary>
        /// The text is read here because the RichTextBox belongs to the UI thread. Only the copied
        /// string goes to the pool thread.
        /// </summary>
        private void SaveLogHandler(object sender, EventArgs e) {
            var msgLogData = string.Copy(RtfMessageLog.Text);
            ThreadPool.QueueUserWorkItem(SaveMessageLog, msgLogData);
        }

        /// <summary>
        /// Application.Exit raises FormClosing, so CloseFormHandler still pauses the log and
        /// disconnects the plugin.
        /// </summary>
        private static void CloseApplicationHandler(object sender, EventArgs e) {
            // Goodbye!
            Application.Exit();
        }

        private void CloseFormHandler(object sender, EventArgs e) {
            // Setting pause first stops further data messages from being appended. DoEvents lets
            // the queued closing message paint before the blocking Disconnect and sleep.
            TsbPauseMessages.Checked = true;
            LogMsg("Closing application ...", LogLevel.Error);
            Application.DoEvents();
            if (_currentPlugin != null) {
                _currentPlugin.Disconnect();
            }
            // Wait a while to give processes a chance to finish.
            Thread.Sleep(1500);
        }

        private void LogMsg(string msg, LogLevel level = LogLevel.Info) {
            // If there are many messages coming in and the form is still closing
            // this call can cause an exception ('no message handlers installed').
            if (InvokeRequired) {
                // Re-queues the same call on the UI thread and returns. The real work then runs on
                // the second pass, when InvokeRequired is false.
                BeginInvoke(new Action<string, LogLevel>(LogMsg), msg, level);
                return;
            }

            // Combine log level and message.
            var combinedMsg = level + ":\t" + msg;

            // Clear log if it gets too long, for performance reasons.
            // The box is reset when either bound would be exceeded: 6000 lines, or the text plus
            // the new entry passing MaxLength. Older entries are dropped all at once rather than
            // trimmed.
            if (RtfLog.Lines.Length >= MaxLogLines || RtfLog.TextLength + combinedMsg.Length > RtfLog.MaxLength)
            {
                RtfLog.Clear();
            }
            // Colours only the new entry. With 100 characters already present and a 20-character
            // entry, the range 100 to 119 is coloured and the trailing newline is not. The caret
            // then moves to the end so ScrollToCaret shows the newest line.
            var currentLength = RtfLog.TextLength;
            RtfLog.AppendText(combinedMsg + "\n");
            RtfLog.SelectionStart = currentLength; //set the start point of the color
            RtfLog.SelectionLength = combinedMsg.Length;
            RtfLog.SelectionColor = GetLogColour(level);
            RtfLog.SelectionStart = RtfLog.TextLength;
            RtfLog.ScrollToCaret();
        }

        private void LogDataMsg(string msg, MessageDataType msgType) {
            // If there are many messages coming in and the form is still closing
            // this call can cause an exception ('no message handlers installed').
            if (InvokeRequired) {
                // If queuing the call throws OutOfMemoryException, the error goes to the activity
                // log and a clear of the message log is queued instead.
                try {
                    BeginInvoke(new Action<string, MessageDataType>(LogDataMsg), msg, msgType);
                } catch (OutOfMemoryException exc) {
                    LogMsg(exc.Message, LogLevel.Critical);
                    BeginInvoke(new Action(RtfMessageLog.Clear));
                }
                return;
            }

            // This check runs only after marshalling, so the pause flag is read on the UI thread.
            if (TsbPauseMessages.Checked) {
                return;
            }

            // Clear log if it gets too long, for performance reasons.
            if (RtfMessageLog.Lines.Length >= MaxLogLines || RtfMessageLog.TextLength + msg.Length >= RtfMessageLog.MaxLength) {
                RtfMessageLog.Clear();
            }
            var currentLength = RtfMessageLog.TextLength;
            // Entries end with "\n\r", and only the message characters are coloured.
            RtfMessageLog.AppendText(msg + "\n\r");
            RtfMessageLog.SelectionStart = currentLength; //set the start point of the color
            RtfMessageLog.SelectionLength = msg.Length;
            RtfMessageLog.SelectionColor = GetMessageLogColour(msgType);
            RtfMessageLog.SelectionStart = RtfMessageLog.TextLength;
            RtfMessageLog.ScrollToCaret();
        }

        /// <summary>
        /// Send is yellow, Receive is green, and any other type is white.
        /// </summary>
        private static Color GetMessageLogColour(MessageDataType msgType) {
            switch (msgType) {
                case MessageDataType.Send:
                    return Color.Yellow;
                case MessageDataType.Receive:
                    return Color.LawnGreen;
                default:
                    return Color.White;
            }
        }

        /// <summary>
        /// Critical is red, Error orange and Warning green. Info and any other level stay white.
        /// </summary>
        private static Color GetLogColour(LogLevel level) {
            switch (level) {
                case LogLevel.Critical:
                    return Color.Red;
                case LogLevel.Error:
                    return Color.Orange;
                case LogLevel.Warning:
                    return Color.LawnGreen;
                default:
                    return Color.White;
            }
        }

        private void SaveMessageLog(object args) {
            // Anything that is not a non-empty string is ignored, so an empty log writes no file.
            var logData = args as string;
            if (string.IsNullOrEmpty(logData)) {
                return;
            }
            lock (_lockFile) {
                try {

                    // The relative name puts the file in the current working directory. The stamp
                    // is yyMMddHHmmss plus up to three fraction digits, and FFF drops trailing
                    // zeros. The LogMsg calls below marshal back to the UI thread.
                    var msgLogFile = "Message-log-" + DateTime.Now.ToString("yyMMddHHmmss.FFF") + ".txt";
                    using (var sw = File.CreateText(msgLogFile)) {
                        sw.Write(logData);
                    }
                    LogMsg("Message log data saved to file: " + msgLogFile, LogLevel.Warning);
                } catch (Exception e) {
                    LogMsg("Failed to save message log: " + e.Message, LogLevel.Critical);
                }
            }
        }

        private void PluginsLoadedHandler(object sender, EventArgs e) {
            var names = _server.GetPluginNames();
            // Each plugin name becomes both the item's Name and Text. The Name is later passed to
            // StartModule when the item is clicked.
            foreach (var mnu in names.Select(plugin => new ToolStripMenuItem { Name = plugin, Text = plugin })) {
                TdbPlugins.DropDownItems.Add(mnu);
            }
        }

        private void PluginOptionSelectedHandler(object sender, ToolStripItemClickedEventArgs e) {
            // Stop current plugin.
            if (_currentPlugin != null) {
                // The old plugin is stopped and its settings control removed at index 0, the only
                // slot this handler fills. Its state event is unhooked so it can no longer change
                // the buttons.
                _server.StopModule(_currentPlugin);
                if (PnlSettings.Controls.Count > 0) {
                    PnlSettings.Controls.RemoveAt(0);
                }
                _currentPlugin.OnConnectionStateChanged -= PluginConnectionStateChangedHandler;
            }
            // Start new plugin.
            _currentPlugin = _server.StartModule(e.ClickedItem.Name);
            // If StartModule gives null, the handler returns here with _currentPlugin null, and
            // the later menu and label updates are skipped.
            if (_currentPlugin == null) {
                return;
            }
            _currentPlugin.OnConnectionStateChanged += PluginConnectionStateChangedHandler;

            // Load settings and messages.
            var ctrl = _currentPlugin.SettingsControl as Control;
            if (ctrl != null) {
                ctrl.Dock = DockStyle.Fill;
                PnlSettings.Controls.Add(ctrl);
            }
            // Each message type string becomes an item whose Name is used by
            // OutgoingMessageClickHandler. With no types, the menu is emptied and disabled.
            if (_currentPlugin.MessageTypes != null && _currentPlugin.MessageTypes.Any()) {
                TdbMessages.DropDownItems.Clear();
                _currentPlugin.MessageTypes.ToList().ForEach(msg =>
                    TdbMessages.DropDownItems.Add(new ToolStripMenuItem(msg) { Name = msg }));
            } else {
                TdbMessages.DropDownItems.Clear();
                TdbMessages.Enabled = false;
            }

            // Update menu.
            foreach (ToolStripMenuItem plugin in TdbPlugins.DropDownItems) {
                plugin.CheckState = CheckState.Unchecked;
            }
            ((ToolStripMenuItem)e.ClickedItem).CheckState = CheckState.Checked;
            TslSelectedPlugin.Text = _currentPlugin.Name;
        }

        private void PluginConnectionStateChangedHandler(object sender, OnConnectionStateChangeEventArgs e)
        {
            // Any state other than Disconnected counts as connected for the buttons, so Connect
            // stays disabled while a connection is in progress.
            var connectState = e.State == ConnectionState.Disconnected;
            var disconnectState = !connectState;

            // The plugin may raise this on a worker thread, for example during Connect on the
            // pool, so the button changes are marshalled. The Messages menu is enabled only while
            // Send is enabled and the plugin supplied message types.
            BeginInvoke(new Action(() => {
                CmdConnect.Enabled = connectState;
                CmdDisconnect.Enabled = disconnectState;
                CmdSend.Enabled = disconnectState;
                TdbMessages.Enabled = CmdSend.Enabled && TdbMessages.DropDownItems.Count > 0;

                if (e.State == ConnectionState.Connected) {
                    TabsMain.SelectedTab = TabMessageLog;
                }
            }));
        }

        /// <summary>
        /// Server text reports go to the activity log at the level the sender gives.
        /// </summary>
        private void ReportMessageHandler(object sender, OnTextMessageEventArgs e) {
            LogMsg(e.Message, e.MessageLogLevel);
        }

        /// <summary>
        /// Data messages go to the message log, where the pause flag and type colouring apply.
        /// </summary>
        private void NewDataMessageHandler(object sender, OnMessageDataEventArgs e) {
            LogDataMsg(e.Text, e.MessageType);
        }
    }
}
