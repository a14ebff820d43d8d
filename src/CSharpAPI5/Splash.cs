using System;
using System.Drawing;
using System.Windows.Forms;

namespace CSharpAPI5
{
    /// <summary>
    /// The start-up splash: the logo, a progress bar that Form1.IncreaseProgressBar moves one step
    /// per loading stage, and the text of the current stage.
    /// </summary>
    public class Splash : Form
    {
        public PictureBox pictureBox1 = new PictureBox();
        public ProgressBar progressBar1 = new ProgressBar();
        public TextBox progress_textedit = new TextBox();

        public Splash()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(400, 260);
            this.pictureBox1.SetBounds(0, 0, 400, 200);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.progressBar1.SetBounds(10, 205, 380, 20);
            this.progress_textedit.SetBounds(10, 230, 380, 22);
            this.progress_textedit.ReadOnly = true;
            this.progress_textedit.BorderStyle = BorderStyle.None;
            this.Controls.AddRange(new Control[] { this.pictureBox1, this.progressBar1, this.progress_textedit });
        }

        /// <summary>
        /// Form1 shows the splash modally on a thread of its own. WinForms under Mono cannot run
        /// that loop beside the main form's (the main window then never appears), so there the
        /// splash is not shown.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return Type.GetType("Mono.Runtime") == null ? base.ShowDialog() : DialogResult.None;
        }
    }
}
