using System;
using System.Drawing;
using System.Windows.Forms;

namespace BetBot
{
    /// <summary>
    /// The instance manager dialog of the login: lists the instances, creates and deletes them, and
    /// on OK hands the chosen available one back in SelectedInstance.
    /// </summary>
    class FormInstances : Form
    {
        private readonly InstanceManager manager;
        private readonly ListBox listInstances = new ListBox();
        private readonly TextBox textName = new TextBox();

        public InstanceInfo SelectedInstance { get; private set; }

        public FormInstances(InstanceManager manager)
        {
            this.manager = manager;
            this.Text = "Instances";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(300, 250);
            this.listInstances.SetBounds(10, 10, 280, 160);
            this.listInstances.DisplayMember = "Name";
            this.textName.SetBounds(10, 180, 180, 22);
            this.Controls.Add(this.listInstances);
            this.Controls.Add(this.textName);
            this.AddButton("Create", 200, 179, this.Create_Click);
            this.AddButton("Delete", 10, 215, this.Delete_Click);
            this.AcceptButton = this.AddButton("OK", 120, 215, this.OK_Click);
            this.AddButton("Cancel", 210, 215, (sender, e) => this.DialogResult = DialogResult.Cancel);
            this.FillList();
        }

        private Button AddButton(string text, int x, int y, EventHandler click)
        {
            var button = new Button() { Text = text };
            button.SetBounds(x, y, 80, 24);
            button.Click += click;
            this.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Instances in use by another copy of the program are listed but cannot be chosen.
        /// </summary>
        private void FillList()
        {
            this.listInstances.Items.Clear();
            foreach (var instance in InstanceManager.Instances)
            {
                this.listInstances.Items.Add(instance);
            }
        }

        private void Create_Click(object sender, EventArgs e)
        {
            var instance = this.manager.CreateInstance(this.textName.Text);
            if (instance == null)
            {
                MessageBox.Show("An instance with this name exists already.", "Instances");
                return;
            }
            this.textName.Text = "";
            this.FillList();
        }

        private void Delete_Click(object sender, EventArgs e)
        {
            var instance = this.listInstances.SelectedItem as InstanceInfo;
            if (instance == null) return;
            if (!this.manager.DeleteInstance(instance))
            {
                MessageBox.Show("This instance is in use and cannot be deleted.", "Instances");
            }
            InstanceManager.LoadAllInstances();
            this.FillList();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            var instance = this.listInstances.SelectedItem as InstanceInfo;
            if (instance == null || !instance.IsAvailable)
            {
                MessageBox.Show("Please choose an instance that is not in use.", "Instances");
                return;
            }
            this.SelectedInstance = instance;
            this.DialogResult = DialogResult.OK;
        }
    }
}
