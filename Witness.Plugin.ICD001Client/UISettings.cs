/*
 * Settings panel that binds its controls two-way to a PluginSettingsViewModel and lets the client
 * enable or disable them from any thread.
 */
using System;
using System.Windows.Forms;

namespace Witness.Plugin.ICD001Client
{
    public partial class UISettings : UserControl
    {
        public UISettings(PluginSettingsViewModel settings)
        {
            InitializeComponent();

            TxtIPAddress.DataBindings.Add(new Binding("Text", settings, "IPAddress"));
            // Port and HeartbeatInterval are ints; the binding converts the text box strings to
            // and from them.
            TxtPort.DataBindings.Add("Text", settings, "Port");

            // The data source is set before the SelectedItem binding so the list already holds the
            // enum values to match.
            CboProtocol.DataSource = Enum.GetValues(typeof (NetworkProtocolType));
            CboProtocol.DataBindings.Add("SelectedItem", settings, "ProtocolType");

            TxtHeartbeatInterval.DataBindings.Add("Text", settings, "HeartbeatInterval");
            ChkLogHeartbeats.DataBindings.Add("Checked", settings, "LogHeartbeats");
        }

        public void SetEnabled(bool state)
        {
            // Called from connection-state changes on worker threads; BeginInvoke queues the call
            // to the UI thread without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(SetEnabled), state);
                return;
            }

            // ChkLogHeartbeats stays enabled, so heartbeat logging can be toggled while connected.
            TxtIPAddress.Enabled = state;
            TxtHeartbeatInterval.Enabled = state;
            TxtPort.Enabled = state;
            CboProtocol.Enabled = state;
        }
    }
}
