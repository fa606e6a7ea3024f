namespace Witness.Plugin.ICD005Client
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
            this.CboCOMPort = new System.Windows.Forms.ComboBox();
            this.LblCOMPort = new System.Windows.Forms.Label();
            this.LblBaud = new System.Windows.Forms.Label();
            this.CboBaud = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // CboCOMPort
            // 
            this.CboCOMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CboCOMPort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CboCOMPort.FormattingEnabled = true;
            this.CboCOMPort.Location = new System.Drawing.Point(85, 8);
            this.CboCOMPort.Name = "CboCOMPort";
            this.CboCOMPort.Size = new System.Drawing.Size(106, 21);
            this.CboCOMPort.TabIndex = 4;
            // 
            // LblCOMPort
            // 
            this.LblCOMPort.AutoSize = true;
            this.LblCOMPort.Location = new System.Drawing.Point(28, 11);
            this.LblCOMPort.Name = "LblCOMPort";
            this.LblCOMPort.Size = new System.Drawing.Size(57, 13);
            this.LblCOMPort.TabIndex = 5;
            this.LblCOMPort.Text = "COM Port:";
            // 
            // LblBaud
            // 
            this.LblBaud.AutoSize = true;
            this.LblBaud.Location = new System.Drawing.Point(50, 38);
            this.LblBaud.Name = "LblBaud";
            this.LblBaud.Size = new System.Drawing.Size(35, 13);
            this.LblBaud.TabIndex = 7;
            this.LblBaud.Text = "Baud:";
            // 
            // CboBaud
            // 
            this.CboBaud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CboBaud.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CboBaud.FormattingEnabled = true;
            this.CboBaud.Location = new System.Drawing.Point(85, 35);
            this.CboBaud.Name = "CboBaud";
            this.CboBaud.Size = new System.Drawing.Size(106, 21);
            this.CboBaud.TabIndex = 6;
            // 
            // UISettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.LblBaud);
            this.Controls.Add(this.CboBaud);
            this.Controls.Add(this.LblCOMPort);
            this.Controls.Add(this.CboCOMPort);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UISettings";
            this.Size = new System.Drawing.Size(284, 142);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox CboCOMPort;
        private System.Windows.Forms.Label LblCOMPort;
        private System.Windows.Forms.Label LblBaud;
        private System.Windows.Forms.ComboBox CboBaud;

    }
}
