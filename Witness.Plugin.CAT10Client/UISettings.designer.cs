namespace Witness.Plugin.CAT10Client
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
            this.TxtSic = new System.Windows.Forms.TextBox();
            this.LblSic = new System.Windows.Forms.Label();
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
            // TxtSic
            // 
            this.TxtSic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TxtSic.Location = new System.Drawing.Point(84, 62);
            this.TxtSic.Name = "TxtSic";
            this.TxtSic.Size = new System.Drawing.Size(81, 21);
            this.TxtSic.TabIndex = 5;
            // 
            // LblSic
            // 
            this.LblSic.AutoSize = true;
            this.LblSic.Location = new System.Drawing.Point(47, 64);
            this.LblSic.Name = "LblSic";
            this.LblSic.Size = new System.Drawing.Size(28, 13);
            this.LblSic.TabIndex = 4;
            this.LblSic.Text = "SIC:";
            // 
            // UISettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.TxtSic);
            this.Controls.Add(this.LblSic);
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

        private System.Windows.Forms.Label LblIPAddress;
        private System.Windows.Forms.TextBox TxtIPAddress;
        private System.Windows.Forms.Label LblPort;
        private System.Windows.Forms.TextBox TxtPort;
        private System.Windows.Forms.TextBox TxtSic;
        private System.Windows.Forms.Label LblSic;


    }
}
