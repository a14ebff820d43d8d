using System.Drawing;
using System.Windows.Forms;
using BetBot;

namespace CSharpAPI5
{
    /// <summary>
    /// The About and Register dialog: the program's name and version, and its licence in the
    /// registration panel.
    /// </summary>
    public class FormAbout : Form
    {
        public FormAbout()
        {
            this.Text = "About";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            Label version = new Label() { Text = "BetBotPRO " + Settings1.Default.BOT_VERSION, AutoSize = true, Location = new Point(10, 10) };
            RegistrationPanel registration = new RegistrationPanel() { Title = "Registration", Location = new Point(10, 35) };
            registration.ShowRegistration();
            // The panel has scaled itself to the screen's font: Close goes under it, and the
            // dialog is sized to hold both.
            Button close = new Button() { Text = "Close", DialogResult = DialogResult.OK };
            close.Location = new Point(registration.Right - close.Width, registration.Bottom + 2);
            this.ClientSize = new Size(registration.Right + 10, close.Bottom + 10);
            this.Controls.AddRange(new Control[] { version, registration, close });
            this.AcceptButton = close;
        }
    }
}
