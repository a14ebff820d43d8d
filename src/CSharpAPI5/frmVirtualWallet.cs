/*
 * Builds a small dialog with one two-decimal number box and a Save button. Save passes the box to
 * Utilities.SaveControlProperty, then closes the dialog with OK, while the constructor registers
 * "virtual_wallet_uk" with a default of "0".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CSharpAPI5.Utils;

namespace CSharpAPI5
{
    /// <summary>
    /// Sets the amount of the virtual wallet (VIRTUAL_WALLET_UK), which the wallet shows in place
    /// of the exchange funds while VIRTUAL_WALLET is on.
    /// </summary>
    public class frmVirtualWallet : Form
    {
        /// <summary>
        /// Accepts 0 to 10,000,000, and its Name is the same key given to AddNewProperty below.
        /// </summary>
        private readonly NumericUpDown virtual_wallet_uk = new NumericUpDown() { Name = "virtual_wallet_uk", DecimalPlaces = 2, Maximum = 10000000, Location = new Point(10, 10), Width = 150 };

        public frmVirtualWallet()
        {
            this.Text = "Virtual wallet";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(260, 45);
            // When shown modally, the OK result closes the dialog once the Click handler has run.
            Button save = new Button() { Text = "Save", DialogResult = DialogResult.OK, Location = new Point(170, 9) };
            save.Click += (sender, e) => Utilities.SaveControlProperty(virtual_wallet_uk);
            this.Controls.AddRange(new Control[] { virtual_wallet_uk, save });
            // Pressing Enter clicks Save, so Enter also saves.
            this.AcceptButton = save;
            Utilities.AddNewProperty(this, new Dictionary<string, string> { { "virtual_wallet_uk", "0" } }, new Dictionary<string, string>());
        }
    }
}
