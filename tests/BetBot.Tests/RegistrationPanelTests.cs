/*
 * Hosts a RegistrationPanel on a plain form and clicks its buttons. The message label is read
 * after each click to see whether the input was refused locally or reached the licence client.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BetBot.Licensing;
using Xunit;

namespace BetBot.Tests
{
    /// <summary>
    /// The registration panel's buttons, with the licence client that always refuses.
    /// </summary>
    [Collection("WinForms")]
    public class RegistrationPanelTests
    {
        /// <summary>
        /// Controls.Find with true searches nested controls too; Single throws when the name
        /// matches none or several.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void AnEmailOrTokenThatIsNotOneIsRejectedBeforeAnyRequest()
        {
            using (var form = new Form())
            {
                var panel = new RegistrationPanel();
                form.Controls.Add(panel);
                // The form is shown because PerformClick does nothing for a button that cannot be
                // selected, and a hidden one cannot.
                form.Show();
                var email = Find<TextBox>(panel, "textBoxEmailAddress");
                var token = Find<TextBox>(panel, "textBoxLicenceToken");
                var message = Find<Label>(panel, "labelLicMessage");

                email.Text = "punter.example.com";
                foreach (var button in new[] { "buttonRequestTrial", "buttonResendToken", "buttonDeactivate" })
                {
                    // Cleared before each click so each assertion sees only that button's message.
                    message.Text = "";
                    Find<Button>(panel, button).PerformClick();
                    Assert.Equal("Please enter a valid email address.", message.Text);
                }
                token.Text = "not-a-token";
                Find<Button>(panel, "buttonRegisterToken").PerformClick();
                Assert.Equal("Please enter a valid token.", message.Text);

                // Surrounding spaces do not make the address invalid: the request goes on and
                // comes back with the licence client's refusal.
                email.Text = " punter@example.com ";
                Find<Button>(panel, "buttonRequestTrial").PerformClick();
                Assert.Equal(Lic.Refusal, message.Text);
                // A freshly generated GUID passes the token format check, so this click too ends
                // at the refusal.
                token.Text = Guid.NewGuid().ToString();
                Find<Button>(panel, "buttonRegisterToken").PerformClick();
                Assert.Equal(Lic.Refusal, message.Text);
                Assert.False(RegistrationPanel.isActivated);
            }
        }
    }
}
