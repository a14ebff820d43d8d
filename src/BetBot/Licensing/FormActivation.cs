using System;
using System.Drawing;
using System.Windows.Forms;

namespace BetBot.Licensing
{
    /// <summary>
    /// The "Enter Key" dialog: registers a licence token and has the registration panel that
    /// opened it check the licence again.
    /// </summary>
    public class FormActivation : Form
    {
        private readonly CueTextBox textBoxKey = new CueTextBox() { Cue = "Enter licence token..." };
        private readonly Label labelMessage = new Label();

        public RegistrationPanel RegistrationPanel { get; set; }

        public FormActivation()
        {
            this.Text = "Activation";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(300, 110);
            this.textBoxKey.SetBounds(10, 10, 280, 22);
            this.labelMessage.SetBounds(10, 70, 280, 35);
            var buttonActivate = new Button() { Text = "Activate" };
            buttonActivate.SetBounds(210, 40, 80, 24);
            buttonActivate.Click += this.buttonActivate_Click;
            this.Controls.AddRange(new Control[] { this.textBoxKey, buttonActivate, this.labelMessage });
            this.AcceptButton = buttonActivate;
        }

        private async void buttonActivate_Click(object sender, EventArgs e)
        {
            var token = this.textBoxKey.Text.Trim();
            if (!Lic.IsValidGUID(token))
            { this.labelMessage.Text = "Please enter a valid token."; return; }

            var message = await Lic.RegisterToken(token);
            this.RegistrationPanel?.ShowRegistration();
            this.labelMessage.Text = message;
        }
    }
}
