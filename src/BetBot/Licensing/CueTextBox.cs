using System;
using System.Drawing;
using System.Windows.Forms;

namespace BetBot.Licensing
{
    /// <summary>
    /// A TextBox that shows a grey hint, the Cue, while it is empty and not focused. The hint is a
    /// label laid over the box, so Text stays what the user typed.
    /// </summary>
    public class CueTextBox : TextBox
    {
        private readonly Label cueLabel = new Label();

        public CueTextBox()
        {
            cueLabel.ForeColor = SystemColors.GrayText;
            cueLabel.BackColor = SystemColors.Window;
            cueLabel.Dock = DockStyle.Fill;
            cueLabel.Click += (sender, e) => Focus();
            Controls.Add(cueLabel);
        }

        public string Cue
        {
            get { return cueLabel.Text; }
            set { cueLabel.Text = value; }
        }

        private void ShowCue()
        {
            cueLabel.Visible = TextLength == 0 && !Focused;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ShowCue();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            ShowCue();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            ShowCue();
        }
    }
}
