namespace Witness.Plugin.ICD001Client
{
    partial class UISettings
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LblIPAddress = new System.Windows.Forms.Label();
            this.TxtIPAddress = new System.Windows.Forms.TextBox();
            this.LblPort = new System.Windows.Forms.Label();
            this.TxtPort = new System.Windows.Forms.TextBox();
            this.CboProtocol = new System.Windows.Forms.ComboBox();
            this.LblProtocol = new System.Windows.Forms.Label();
            this.TxtHeartbeatInterval = new System.Windows.Forms.TextBox();
            this.LblHeartbeat = new System.Windows.Forms.Label();
            this.ChkLogHeartbeats = new System.Windows.Forms.CheckBox();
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
            this.TxtIPAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            this.TxtPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtPort.Location = new System.Drawing.Point(84, 35);
            this.TxtPort.Name = "TxtPort";
            this.TxtPort.Size = new System.Drawing.Size(81, 21);
            this.TxtPort.TabIndex = 3;
            // 
            // CboProtocol
            // 
            this.CboProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CboProtocol.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CboProtocol.FormattingEnabled = true;
            this.CboProtocol.Location = new System.Drawing.Point(84, 62);
            this.CboProtocol.Name = "CboProtocol";
            this.CboProtocol.Size = new System.Drawing.Size(81, 21);
            this.CboProtocol.TabIndex = 4;
            // 
            // LblProtocol
            // 
            this.LblProtocol.AutoSize = true;
            this.LblProtocol.Location = new System.Drawing.Point(28, 65);
            this.LblProtocol.Name = "LblProtocol";
            this.LblProtocol.Size = new System.Drawing.Size(50, 13);
            this.LblProtocol.TabIndex = 5;
            this.LblProtocol.Text = "Protocol:";
            // 
            // TxtHeartbeatInterval
            // 
            this.TxtHeartbeatInterval.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.ChkLogHeartbeats);
            this.Controls.Add(this.LblHeartbeat);
            this.Controls.Add(this.TxtHeartbeatInterval);
            this.Controls.Add(this.LblProtocol);
            this.Controls.Add(this.CboProtocol);
            this.Controls.Add(this.TxtPort);
            this.Controls.Add(this.LblPort);
            this.Controls.Add(this.TxtIPAddress);
            this.Controls.Add(this.LblIPAddress);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Name = "UISettings";
            this.Size = new System.Drawing.Size(284, 142);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label LblIPAddress;
        private System.Windows.Forms.TextBox TxtIPAddress;
        private System.Windows.Forms.Label LblPort;
        private System.Windows.Forms.TextBox TxtPort;
        private System.Windows.Forms.ComboBox CboProtocol;
        private System.Windows.Forms.Label LblProtocol;
        private System.Windows.Forms.TextBox TxtHeartbeatInterval;
        private System.Windows.Forms.Label LblHeartbeat;
        private System.Windows.Forms.CheckBox ChkLogHeartbeats;
    }
}
