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
            this.ClientSize = new Size(324, 290);
            Label version = new Label() { Text = "BetBotPRO " + Settings1.Default.BOT_VERSION, AutoSize = true, Location = new Point(10, 10) };
            RegistrationPanel registration = new RegistrationPanel() { Title = "Registration", Location = new Point(10, 35) };
            registration.ShowRegistration();
            Button close = new Button() { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(234, 260) };
            this.Controls.AddRange(new Control[] { version, registration, close });
            this.AcceptButton = close;
        }
    }
}
