/*
 * Settings control that binds two drop-downs to the plugin's port and baud settings.
 */
using System;
using System.Windows.Forms;

namespace Witness.Plugin.ICD005Client
{
    public partial class UISettings : UserControl
    {
        public UISettings(PluginSettingsViewModel settings)
        {
            InitializeComponent();
            // Each list is filled before SelectedItem is bound, so the current setting has an item
            // to match.
            CboCOMPort.DataSource = settings.COMPorts;
            CboCOMPort.DataBindings.Add("SelectedItem", settings, "COMPort");
            CboBaud.DataSource = settings.BaudRates;
            CboBaud.DataBindings.Add("SelectedItem", settings, "Baud");
        }

        public void SetEnabled(bool state)
        {
            // Calls from other threads are posted to the UI thread without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(SetEnabled), state);
                return;
            }
            CboBaud.Enabled = state;
            CboCOMPort.Enabled = state;
        }
    }
}
