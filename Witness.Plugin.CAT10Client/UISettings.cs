/*
 * A settings control that binds three text boxes to the shared view model. SetEnabled locks or
 * unlocks them and marshals to the UI thread when called from another thread.
 */
using System;
using System.Windows.Forms;

namespace Witness.Plugin.CAT10Client
{
	public partial class UISettings : UserControl
	{
		public UISettings(PluginSettingsViewModel settings)
		{
			InitializeComponent();

            TxtIPAddress.DataBindings.Add(new Binding("Text", settings, "IPAddress"));
		    TxtPort.DataBindings.Add("Text", settings, "Port");
		    TxtSic.DataBindings.Add("Text", settings, "Sic");
		}

	    public void SetEnabled(bool state)
	    {
	        if (InvokeRequired)
	        {
	            // BeginInvoke queues the call on the UI thread and returns without waiting.
	            BeginInvoke((Action<bool>) SetEnabled, state);
	            return;
	        }

	        TxtIPAddress.Enabled = state;
	        TxtPort.Enabled = state;
	        TxtSic.Enabled = state;
	    }
	}

}
