namespace Witness.Canary.Client {
    partial class FrmClient {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmClient));
            this.TlbMain = new System.Windows.Forms.ToolStrip();
            this.TdbPlugins = new System.Windows.Forms.ToolStripDropDownButton();
            this.TsbSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.TdbClearLogs = new System.Windows.Forms.ToolStripDropDownButton();
            this.TsmClearActivityLog = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmClearMsgLog = new System.Windows.Forms.ToolStripMenuItem();
            this.TsmClearSendLog = new System.Windows.Forms.ToolStripMenuItem();
            this.TsbPauseMessages = new System.Windows.Forms.ToolStripButton();
            this.TsbSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.TdbMessages = new System.Windows.Forms.ToolStripDropDownButton();
            this.TsbSaveLog = new System.Windows.Forms.ToolStripButton();
            this.TabsMain = new System.Windows.Forms.TabControl();
            this.TabMessageLog = new System.Windows.Forms.TabPage();
            this.RtfMessageLog = new System.Windows.Forms.RichTextBox();
            this.TabSend = new System.Windows.Forms.TabPage();
            this.TxtSendMsg = new System.Windows.Forms.TextBox();
            this.TabSettings = new System.Windows.Forms.TabPage();
            this.PnlSettings = new System.Windows.Forms.Panel();
            this.CmdClose = new System.Windows.Forms.Button();
            this.CmdConnect = new System.Windows.Forms.Button();
            this.CmdDisconnect = new System.Windows.Forms.Button();
            this.RtfLog = new System.Windows.Forms.RichTextBox();
            this.StbMain = new System.Windows.Forms.StatusStrip();
            this.TslPluginLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.TslSelectedPlugin = new System.Windows.Forms.ToolStripStatusLabel();
            this.CmdSend = new System.Windows.Forms.Button();
            this.TslVersionLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.TslVersion = new System.Windows.Forms.ToolStripStatusLabel();
            this.TlbMain.SuspendLayout();
            this.TabsMain.SuspendLayout();
            this.TabMessageLog.SuspendLayout();
            this.TabSend.SuspendLayout();
            this.TabSettings.SuspendLayout();
            this.StbMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // TlbMain
            // 
            this.TlbMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.TlbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TdbPlugins,
            this.TsbSep1,
            this.TdbClearLogs,
            this.TsbPauseMessages,
            this.TsbSep2,
            this.TdbMessages,
            this.TsbSaveLog});
            this.TlbMain.Location = new System.Drawing.Point(0, 0);
            this.TlbMain.Name = "TlbMain";
            this.TlbMain.Size = new System.Drawing.Size(612, 31);
            this.TlbMain.TabIndex = 0;
            this.TlbMain.Text = "toolStrip1";
            // 
            // TdbPlugins
            // 
            this.TdbPlugins.Image = ((System.Drawing.Image)(resources.GetObject("TdbPlugins.Image")));
            this.TdbPlugins.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TdbPlugins.Name = "TdbPlugins";
            this.TdbPlugins.Size = new System.Drawing.Size(117, 28);
            this.TdbPlugins.Text = "Client Plugins";
            // 
            // TsbSep1
            // 
            this.TsbSep1.Name = "TsbSep1";
            this.TsbSep1.Size = new System.Drawing.Size(6, 31);
            // 
            // TdbClearLogs
            // 
            this.TdbClearLogs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TsmClearActivityLog,
            this.TsmClearMsgLog,
            this.TsmClearSendLog});
            this.TdbClearLogs.Image = ((System.Drawing.Image)(resources.GetObject("TdbClearLogs.Image")));
            this.TdbClearLogs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TdbClearLogs.Name = "TdbClearLogs";
            this.TdbClearLogs.Size = new System.Drawing.Size(99, 28);
            this.TdbClearLogs.Text = "Clear Logs";
            // 
            // TsmClearActivityLog
            // 
            this.TsmClearActivityLog.Image = ((System.Drawing.Image)(resources.GetObject("TsmClearActivityLog.Image")));
            this.TsmClearActivityLog.Name = "TsmClearActivityLog";
            this.TsmClearActivityLog.Size = new System.Drawing.Size(186, 30);
            this.TsmClearActivityLog.Text = "Clear Activity Log";
            // 
            // TsmClearMsgLog
            // 
            this.TsmClearMsgLog.Image = ((System.Drawing.Image)(resources.GetObject("TsmClearMsgLog.Image")));
            this.TsmClearMsgLog.Name = "TsmClearMsgLog";
            this.TsmClearMsgLog.Size = new System.Drawing.Size(186, 30);
            this.TsmClearMsgLog.Text = "Clear Incoming Log";
            // 
            // TsmClearSendLog
            // 
            this.TsmClearSendLog.Image = ((System.Drawing.Image)(resources.GetObject("TsmClearSendLog.Image")));
            this.TsmClearSendLog.Name = "TsmClearSendLog";
            this.TsmClearSendLog.Size = new System.Drawing.Size(186, 30);
            this.TsmClearSendLog.Text = "Clear Outgoing Log";
            // 
            // TsbPauseMessages
            // 
            this.TsbPauseMessages.CheckOnClick = true;
            this.TsbPauseMessages.Image = ((System.Drawing.Image)(resources.GetObject("TsbPauseMessages.Image")));
            this.TsbPauseMessages.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TsbPauseMessages.Name = "TsbPauseMessages";
            this.TsbPauseMessages.Size = new System.Drawing.Size(120, 28);
            this.TsbPauseMessages.Text = "Pause Messages";
            // 
            // TsbSep2
            // 
            this.TsbSep2.Name = "TsbSep2";
            this.TsbSep2.Size = new System.Drawing.Size(6, 31);
            // 
            // TdbMessages
            // 
            this.TdbMessages.Enabled = false;
            this.TdbMessages.Image = ((System.Drawing.Image)(resources.GetObject("TdbMessages.Image")));
            this.TdbMessages.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TdbMessages.Name = "TdbMessages";
            this.TdbMessages.Size = new System.Drawing.Size(95, 28);
            this.TdbMessages.Text = "Messages";
            this.TdbMessages.ToolTipText = "Outgoing Messages";
            // 
            // TsbSaveLog
            // 
            this.TsbSaveLog.Image = ((System.Drawing.Image)(resources.GetObject("TsbSaveLog.Image")));
            this.TsbSaveLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TsbSaveLog.Name = "TsbSaveLog";
            this.TsbSaveLog.Size = new System.Drawing.Size(82, 28);
            this.TsbSaveLog.Text = "Save Log";
            this.TsbSaveLog.ToolTipText = "Save Message Log";
            // 
            // TabsMain
            // 
            this.TabsMain.Controls.Add(this.TabMessageLog);
            this.TabsMain.Controls.Add(this.TabSend);
            this.TabsMain.Controls.Add(this.TabSettings);
            this.TabsMain.Location = new System.Drawing.Point(0, 34);
            this.TabsMain.Name = "TabsMain";
            this.TabsMain.SelectedIndex = 0;
            this.TabsMain.Size = new System.Drawing.Size(608, 301);
            this.TabsMain.TabIndex = 5;
            // 
            // TabMessageLog
            // 
            this.TabMessageLog.Controls.Add(this.RtfMessageLog);
            this.TabMessageLog.Location = new System.Drawing.Point(4, 22);
            this.TabMessageLog.Name = "TabMessageLog";
            this.TabMessageLog.Padding = new System.Windows.Forms.Padding(3);
            this.TabMessageLog.Size = new System.Drawing.Size(600, 275);
            this.TabMessageLog.TabIndex = 0;
            this.TabMessageLog.Text = "Message Log";
            this.TabMessageLog.UseVisualStyleBackColor = true;
            // 
            // RtfMessageLog
            // 
            this.RtfMessageLog.BackColor = System.Drawing.Color.Black;
            this.RtfMessageLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RtfMessageLog.DetectUrls = false;
            this.RtfMessageLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RtfMessageLog.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RtfMessageLog.ForeColor = System.Drawing.Color.White;
            this.RtfMessageLog.HideSelection = false;
            this.RtfMessageLog.Location = new System.Drawing.Point(3, 3);
            this.RtfMessageLog.Name = "RtfMessageLog";
            this.RtfMessageLog.ReadOnly = true;
            this.RtfMessageLog.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.RtfMessageLog.Size = new System.Drawing.Size(594, 269);
            this.RtfMessageLog.TabIndex = 5;
            this.RtfMessageLog.Text = "";
            // 
            // TabSend
            // 
            this.TabSend.Controls.Add(this.TxtSendMsg);
            this.TabSend.Location = new System.Drawing.Point(4, 22);
            this.TabSend.Name = "TabSend";
            this.TabSend.Size = new System.Drawing.Size(600, 275);
            this.TabSend.TabIndex = 2;
            this.TabSend.Text = "Send Message";
            this.TabSend.UseVisualStyleBackColor = true;
            // 
            // TxtSendMsg
            // 
            this.TxtSendMsg.BackColor = System.Drawing.Color.Black;
            this.TxtSendMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtSendMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TxtSendMsg.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TxtSendMsg.ForeColor = System.Drawing.Color.White;
            this.TxtSendMsg.Location = new System.Drawing.Point(0, 0);
            this.TxtSendMsg.Multiline = true;
            this.TxtSendMsg.Name = "TxtSendMsg";
            this.TxtSendMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TxtSendMsg.Size = new System.Drawing.Size(600, 275);
            this.TxtSendMsg.TabIndex = 0;
            // 
            // TabSettings
            // 
            this.TabSettings.Controls.Add(this.PnlSettings);
            this.TabSettings.Location = new System.Drawing.Point(4, 22);
            this.TabSettings.Name = "TabSettings";
            this.TabSettings.Padding = new System.Windows.Forms.Padding(3);
            this.TabSettings.Size = new System.Drawing.Size(600, 275);
            this.TabSettings.TabIndex = 1;
            this.TabSettings.Text = "Communication Settings";
            this.TabSettings.UseVisualStyleBackColor = true;
            // 
            // PnlSettings
            // 
            this.PnlSettings.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.PnlSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PnlSettings.Location = new System.Drawing.Point(3, 3);
            this.PnlSettings.Name = "PnlSettings";
            this.PnlSettings.Size = new System.Drawing.Size(594, 269);
            this.PnlSettings.TabIndex = 4;
            // 
            // CmdClose
            // 
            this.CmdClose.Location = new System.Drawing.Point(517, 523);
            this.CmdClose.Name = "CmdClose";
            this.CmdClose.Size = new System.Drawing.Size(82, 35);
            this.CmdClose.TabIndex = 7;
            this.CmdClose.Text = "&Close";
            this.CmdClose.UseVisualStyleBackColor = true;
            // 
            // CmdConnect
            // 
            this.CmdConnect.Location = new System.Drawing.Point(4, 523);
            this.CmdConnect.Name = "CmdConnect";
            this.CmdConnect.Size = new System.Drawing.Size(82, 35);
            this.CmdConnect.TabIndex = 8;
            this.CmdConnect.Text = "C&onnect";
            this.CmdConnect.UseVisualStyleBackColor = true;
            // 
            // CmdDisconnect
            // 
            this.CmdDisconnect.Enabled = false;
            this.CmdDisconnect.Location = new System.Drawing.Point(92, 523);
            this.CmdDisconnect.Name = "CmdDisconnect";
            this.CmdDisconnect.Size = new System.Drawing.Size(82, 35);
            this.CmdDisconnect.TabIndex = 9;
            this.CmdDisconnect.Text = "&Disconnect";
            this.CmdDisconnect.UseVisualStyleBackColor = true;
            // 
            // RtfLog
            // 
            this.RtfLog.BackColor = System.Drawing.Color.Black;
            this.RtfLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RtfLog.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RtfLog.ForeColor = System.Drawing.Color.White;
            this.RtfLog.HideSelection = false;
            this.RtfLog.Location = new System.Drawing.Point(7, 337);
            this.RtfLog.Name = "RtfLog";
            this.RtfLog.ReadOnly = true;
            this.RtfLog.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.RtfLog.Size = new System.Drawing.Size(594, 180);
            this.RtfLog.TabIndex = 10;
            this.RtfLog.Text = "";
            // 
            // StbMain
            // 
            this.StbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TslVersionLbl,
            this.TslVersion,
            this.TslPluginLbl,
            this.TslSelectedPlugin});
            this.StbMain.Location = new System.Drawing.Point(0, 565);
            this.StbMain.Name = "StbMain";
            this.StbMain.Size = new System.Drawing.Size(612, 22);
            this.StbMain.TabIndex = 12;
            this.StbMain.Text = "statusStrip1";
            // 
            // TslPluginLbl
            // 
            this.TslPluginLbl.Name = "TslPluginLbl";
            this.TslPluginLbl.Size = new System.Drawing.Size(91, 17);
            this.TslPluginLbl.Text = "Selected Plugin:";
            this.TslPluginLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TslSelectedPlugin
            // 
            this.TslSelectedPlugin.Name = "TslSelectedPlugin";
            this.TslSelectedPlugin.Size = new System.Drawing.Size(36, 17);
            this.TslSelectedPlugin.Text = "None";
            // 
            // CmdSend
            // 
            this.CmdSend.Enabled = false;
            this.CmdSend.Location = new System.Drawing.Point(215, 523);
            this.CmdSend.Name = "CmdSend";
            this.CmdSend.Size = new System.Drawing.Size(82, 35);
            this.CmdSend.TabIndex = 13;
            this.CmdSend.Text = "&Send";
            this.CmdSend.UseVisualStyleBackColor = true;
            // 
            // TslVersionLbl
            // 
            this.TslVersionLbl.Name = "TslVersionLbl";
            this.TslVersionLbl.Size = new System.Drawing.Size(49, 17);
            this.TslVersionLbl.Text = "Version:";
            this.TslVersionLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TslVersion
            // 
            this.TslVersion.Margin = new System.Windows.Forms.Padding(0, 3, 8, 2);
            this.TslVersion.Name = "TslVersion";
            this.TslVersion.Size = new System.Drawing.Size(40, 17);
            this.TslVersion.Text = "0.0.0.0";
            // 
            // FrmClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(612, 587);
            this.Controls.Add(this.CmdSend);
            this.Controls.Add(this.StbMain);
            this.Controls.Add(this.RtfLog);
            this.Controls.Add(this.CmdDisconnect);
            this.Controls.Add(this.CmdConnect);
            this.Controls.Add(this.CmdClose);
            this.Controls.Add(this.TabsMain);
            this.Controls.Add(this.TlbMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmClient";
            this.Text = "Canary Comms Client";
            this.TlbMain.ResumeLayout(false);
            this.TlbMain.PerformLayout();
            this.TabsMain.ResumeLayout(false);
            this.TabMessageLog.ResumeLayout(false);
            this.TabSend.ResumeLayout(false);
            this.TabSend.PerformLayout();
            this.TabSettings.ResumeLayout(false);
            this.StbMain.ResumeLayout(false);
            this.StbMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip TlbMain;
        private System.Windows.Forms.ToolStripDropDownButton TdbPlugins;
        private System.Windows.Forms.TabControl TabsMain;
        private System.Windows.Forms.TabPage TabMessageLog;
        private System.Windows.Forms.TabPage TabSettings;
        private System.Windows.Forms.ToolStripSeparator TsbSep1;
        private System.Windows.Forms.Panel PnlSettings;
        private System.Windows.Forms.Button CmdClose;
        private System.Windows.Forms.Button CmdConnect;
        private System.Windows.Forms.Button CmdDisconnect;
        private System.Windows.Forms.RichTextBox RtfMessageLog;
        private System.Windows.Forms.RichTextBox RtfLog;
        private System.Windows.Forms.ToolStripSeparator TsbSep2;
        private System.Windows.Forms.ToolStripButton TsbPauseMessages;
        private System.Windows.Forms.TabPage TabSend;
        private System.Windows.Forms.TextBox TxtSendMsg;
        private System.Windows.Forms.StatusStrip StbMain;
        private System.Windows.Forms.ToolStripStatusLabel TslPluginLbl;
        private System.Windows.Forms.ToolStripStatusLabel TslSelectedPlugin;
        private System.Windows.Forms.Button CmdSend;
        private System.Windows.Forms.ToolStripDropDownButton TdbClearLogs;
        private System.Windows.Forms.ToolStripMenuItem TsmClearActivityLog;
        private System.Windows.Forms.ToolStripMenuItem TsmClearMsgLog;
        private System.Windows.Forms.ToolStripMenuItem TsmClearSendLog;
        private System.Windows.Forms.ToolStripDropDownButton TdbMessages;
        private System.Windows.Forms.ToolStripButton TsbSaveLog;
        private System.Windows.Forms.ToolStripStatusLabel TslVersionLbl;
        private System.Windows.Forms.ToolStripStatusLabel TslVersion;
    }
}
