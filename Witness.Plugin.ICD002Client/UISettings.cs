/*
 * WinForms panel that edits a PluginSettingsWrapper through data binding. The constructor binds
 * three text boxes and a checkbox to its properties. ICD002Client calls SetEnabled to lock or
 * unlock the fields as the connection state changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Witness.Plugin.ICD002Client
{
    public class UISettings : UserControl
    {
        private IContainer components;
        private Label LblIPAddress;
        private TextBox TxtIPAddress;
        private Label LblPort;
        private TextBox TxtPort;
        private TextBox TxtHeartbeatInterval;
        private Label LblHeartbeat;
        private CheckBox ChkLogHeartbeats;

        public UISettings(PluginSettingsWrapper settings)
        {
            this.InitializeComponent();

            /* Bind the settings to the controls on the panel */
            this.TxtIPAddress.DataBindings.Add(new Binding("Text", settings, "IPAddress"));
            // Port and HeartbeatInterval are ints bound to Text, so the Binding converts between
            // string and number in both directions.
            this.TxtPort.DataBindings.Add("Text", settings, "Port");
            this.TxtHeartbeatInterval.DataBindings.Add("Text", settings, "HeartbeatInterval");
            this.ChkLogHeartbeats.DataBindings.Add("Checked", settings, "LogHeartbeats");
        }

        /// <summary>
        /// Set controls enabled/disabled state
        /// </summary>
        public void SetEnabled(bool state)
        {
            /*
             * Check InvokeRequired, likely that our SetEnabled 
             * method will be called from non-UI thread
             */
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so the
                // controls may change only after this method has returned.
                Action<bool> action = this.SetEnabled;
                this.BeginInvoke(action, state);
                return;
            }

            // The log-heartbeats checkbox is not included here, so it stays editable while
            // connected.
            this.TxtIPAddress.Enabled = state;
            this.TxtHeartbeatInterval.Enabled = state;
            this.TxtPort.Enabled = state;
        }

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; 
        /// otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Creates and positions the controls only; all binding to the settings happens afterwards
        /// in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LblIPAddress = new Label();
            this.TxtIPAddress = new TextBox();
            this.LblPort = new Label();
            this.TxtPort = new TextBox();
            this.TxtHeartbeatInterval = new TextBox();
            this.LblHeartbeat = new Label();
            this.ChkLogHeartbeats = new CheckBox();
            this.SuspendLayout();
            // 
            // LblIPAddress
            // 
            this.LblIPAddress.AutoSize = true;
            this.LblIPAddress.Location = new System.Drawing.Point(15, 10);
            this.LblIPAddress.Name = "LblIPAddress";
            this.LblIPAddress.Size = new System.Drawing.Size(63, 13);
            this.LblIPAddress.TabIndex = 0;
            this.LblIPAddress.Text = "IP Address:";
            // 
            // TxtIPAddress
            // 
            this.TxtIPAddress.BorderStyle = BorderStyle.FixedSingle;
            this.TxtIPAddress.Location = new System.Drawing.Point(84, 8);
            this.TxtIPAddress.Name = "TxtIPAddress";
            this.TxtIPAddress.Size = new System.Drawing.Size(131, 21);
            this.TxtIPAddress.TabIndex = 1;
            // 
            // LblPort
            // 
            this.LblPort.AutoSize = true;
            this.LblPort.Location = new System.Drawing.Point(47, 37);
            this.LblPort.Name = "LblPort";
            this.LblPort.Size = new System.Drawing.Size(31, 13);
            this.LblPort.TabIndex = 2;
            this.LblPort.Text = "Port:";
            // 
            // TxtPort
            // 
            this.TxtPort.BorderStyle = BorderStyle.FixedSingle;
            this.TxtPort.Location = new System.Drawing.Point(84, 35);
            this.TxtPort.Name = "TxtPort";
            this.TxtPort.Size = new System.Drawing.Size(81, 21);
            this.TxtPort.TabIndex = 3;
            // 
            // TxtHeartbeatInterval
            // 
            this.TxtHeartbeatInterval.BorderStyle = BorderStyle.FixedSingle;
            this.TxtHeartbeatInterval.Location = new System.Drawing.Point(84, 89);
            this.TxtHeartbeatInterval.Name = "TxtHeartbeatInterval";
            this.TxtHeartbeatInterval.Size = new System.Drawing.Size(81, 21);
            this.TxtHeartbeatInterval.TabIndex = 6;
            // 
            // LblHeartbeat
            // 
            this.LblHeartbeat.AutoSize = true;
            this.LblHeartbeat.Location = new System.Drawing.Point(18, 93);
            this.LblHeartbeat.Name = "LblHeartbeat";
            this.LblHeartbeat.Size = new System.Drawing.Size(60, 13);
            this.LblHeartbeat.TabIndex = 7;
            this.LblHeartbeat.Text = "Heartbeat:";
            // 
            // ChkLogHeartbeats
            // 
            this.ChkLogHeartbeats.AutoSize = true;
            this.ChkLogHeartbeats.Location = new System.Drawing.Point(84, 117);
            this.ChkLogHeartbeats.Name = "ChkLogHeartbeats";
            this.ChkLogHeartbeats.Size = new System.Drawing.Size(100, 17);
            this.ChkLogHeartbeats.TabIndex = 8;
            this.ChkLogHeartbeats.Text = "Log Heartbeats";
            this.ChkLogHeartbeats.UseVisualStyleBackColor = true;
            // 
            // UISettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.ChkLogHeartbeats);
            this.Controls.Add(this.LblHeartbeat);
            this.Controls.Add(this.TxtHeartbeatInterval);
            this.Controls.Add(this.TxtPort);
            this.Controls.Add(this.LblPort);
            this.Controls.Add(this.TxtIPAddress);
            this.Controls.Add(this.LblIPAddress);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UISettings";
            this.Size = new System.Drawing.Size(284, 142);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
