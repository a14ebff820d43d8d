namespace BetBot
{
    partial class RegistrationPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox_registration = new System.Windows.Forms.GroupBox();
            this.textBoxLicenceToken = new BetBot.Licensing.CueTextBox();
            this.textBoxEmailAddress = new BetBot.Licensing.CueTextBox();
            this.labelLicMessage = new System.Windows.Forms.Label();
            this.buttonBuy = new System.Windows.Forms.Button();
            this.buttonRegisterToken = new System.Windows.Forms.Button();
            this.buttonRequestTrial = new System.Windows.Forms.Button();
            this.buttonDeactivate = new System.Windows.Forms.Button();
            this.buttonResendToken = new System.Windows.Forms.Button();
            this.groupBox_registration.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_registration
            // 
            this.groupBox_registration.Controls.Add(this.textBoxLicenceToken);
            this.groupBox_registration.Controls.Add(this.textBoxEmailAddress);
            this.groupBox_registration.Controls.Add(this.labelLicMessage);
            this.groupBox_registration.Controls.Add(this.buttonBuy);
            this.groupBox_registration.Controls.Add(this.buttonRegisterToken);
            this.groupBox_registration.Controls.Add(this.buttonRequestTrial);
            this.groupBox_registration.Controls.Add(this.buttonDeactivate);
            this.groupBox_registration.Controls.Add(this.buttonResendToken);
            this.groupBox_registration.Location = new System.Drawing.Point(3, 3);
            this.groupBox_registration.Name = "groupBox_registration";
            this.groupBox_registration.Size = new System.Drawing.Size(298, 216);
            this.groupBox_registration.TabIndex = 26;
            this.groupBox_registration.TabStop = false;
            this.groupBox_registration.Text = "Registration";
            // 
            // textBoxLicenceToken
            // 
            this.textBoxLicenceToken.Cue = "Enter licence token...";
            this.textBoxLicenceToken.Location = new System.Drawing.Point(6, 83);
            this.textBoxLicenceToken.Name = "textBoxLicenceToken";
            this.textBoxLicenceToken.Size = new System.Drawing.Size(279, 20);
            this.textBoxLicenceToken.TabIndex = 27;
            // 
            // textBoxEmailAddress
            // 
            this.textBoxEmailAddress.Cue = "Enter email address...";
            this.textBoxEmailAddress.Location = new System.Drawing.Point(6, 19);
            this.textBoxEmailAddress.Name = "textBoxEmailAddress";
            this.textBoxEmailAddress.Size = new System.Drawing.Size(282, 20);
            this.textBoxEmailAddress.TabIndex = 26;
            // 
            // labelLicMessage
            // 
            this.labelLicMessage.AutoSize = true;
            this.labelLicMessage.Location = new System.Drawing.Point(6, 169);
            this.labelLicMessage.MaximumSize = new System.Drawing.Size(282, 0);
            this.labelLicMessage.Name = "labelLicMessage";
            this.labelLicMessage.Size = new System.Drawing.Size(64, 13);
            this.labelLicMessage.TabIndex = 25;
            this.labelLicMessage.Text = "LicMessage";
            this.labelLicMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonBuy
            // 
            this.buttonBuy.Location = new System.Drawing.Point(198, 143);
            this.buttonBuy.Name = "buttonBuy";
            this.buttonBuy.Size = new System.Drawing.Size(90, 24);
            this.buttonBuy.TabIndex = 24;
            this.buttonBuy.Text = "Buy";
            this.buttonBuy.UseVisualStyleBackColor = true;
            this.buttonBuy.Click += new System.EventHandler(this.buttonBuy_Click);
            // 
            // buttonRegisterToken
            // 
            this.buttonRegisterToken.Location = new System.Drawing.Point(198, 109);
            this.buttonRegisterToken.Name = "buttonRegisterToken";
            this.buttonRegisterToken.Size = new System.Drawing.Size(90, 24);
            this.buttonRegisterToken.TabIndex = 23;
            this.buttonRegisterToken.Text = "Register Token";
            this.buttonRegisterToken.UseVisualStyleBackColor = true;
            this.buttonRegisterToken.Click += new System.EventHandler(this.buttonRegisterToken_Click);
            // 
            // buttonRequestTrial
            // 
            this.buttonRequestTrial.Location = new System.Drawing.Point(198, 45);
            this.buttonRequestTrial.Name = "buttonRequestTrial";
            this.buttonRequestTrial.Size = new System.Drawing.Size(90, 24);
            this.buttonRequestTrial.TabIndex = 22;
            this.buttonRequestTrial.Text = "Request Trial";
            this.buttonRequestTrial.UseVisualStyleBackColor = true;
            this.buttonRequestTrial.Click += new System.EventHandler(this.buttonRequestTrial_Click);
            // 
            // buttonDeactivate
            // 
            this.buttonDeactivate.Location = new System.Drawing.Point(102, 45);
            this.buttonDeactivate.Name = "buttonDeactivate";
            this.buttonDeactivate.Size = new System.Drawing.Size(90, 24);
            this.buttonDeactivate.TabIndex = 21;
            this.buttonDeactivate.Text = "Deactivate";
            this.buttonDeactivate.UseVisualStyleBackColor = true;
            this.buttonDeactivate.Click += new System.EventHandler(this.buttonDeactivate_Click);
            // 
            // buttonResendToken
            // 
            this.buttonResendToken.Location = new System.Drawing.Point(6, 45);
            this.buttonResendToken.Name = "buttonResendToken";
            this.buttonResendToken.Size = new System.Drawing.Size(90, 24);
            this.buttonResendToken.TabIndex = 20;
            this.buttonResendToken.Text = "Resend Token";
            this.buttonResendToken.UseVisualStyleBackColor = true;
            this.buttonResendToken.Click += new System.EventHandler(this.buttonResendToken_Click);
            // 
            // RegistrationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_registration);
            this.Name = "RegistrationPanel";
            this.Size = new System.Drawing.Size(304, 223);
            this.groupBox_registration.ResumeLayout(false);
            this.groupBox_registration.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox_registration;
        private BetBot.Licensing.CueTextBox textBoxLicenceToken;
        private BetBot.Licensing.CueTextBox textBoxEmailAddress;
        private System.Windows.Forms.Label labelLicMessage;
        private System.Windows.Forms.Button buttonBuy;
        private System.Windows.Forms.Button buttonRegisterToken;
        private System.Windows.Forms.Button buttonRequestTrial;
        private System.Windows.Forms.Button buttonDeactivate;
        private System.Windows.Forms.Button buttonResendToken;
    }
}
