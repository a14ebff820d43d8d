using System.Drawing;
using System.Windows.Forms;

namespace BetBot
{
    /// <summary>
    /// Renames the instance in use: on OK the new name is saved in its instance file.
    /// </summary>
    public class FormRenameInstance : Form
    {
        private readonly TextBox textName = new TextBox() { Location = new Point(10, 10), Width = 180 };
        private InstanceInfo selectedInstance;

        public InstanceInfo SelectedInstance
        {
            get { return selectedInstance; }
            set { selectedInstance = value; textName.Text = value == null ? "" : value.Name; }
        }

        public FormRenameInstance()
        {
            this.Text = "Rename instance";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(290, 42);
            Button ok = new Button() { Text = "OK", Location = new Point(200, 9) };
            ok.Click += (sender, e) =>
            {
                if (textName.Text.Trim() == "" || selectedInstance == null) return;
                selectedInstance.Name = textName.Text.Trim();
                selectedInstance.SaveInstance();
                this.DialogResult = DialogResult.OK;
            };
            this.Controls.AddRange(new Control[] { textName, ok });
            this.AcceptButton = ok;
        }
    }
}
