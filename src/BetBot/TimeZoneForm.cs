/*
 * Builds a small fixed tool window with a drop-down of time zone display names and an OK button.
 * The constructor preselects the stored TIMEZONE index. Clicking OK writes the chosen index back
 * and, when theForm has been set, asks it to reformat its times.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CSharpAPI5;
using CSharpAPI5.Utils;
using TORDENEX.Utils;

namespace BetBot
{
    /// <summary>
    /// Chooses the time zone the times are shown in (TIMEZONE, an index into
    /// TimeZoneInformation.TimeZoneNames); on OK the main form shows its times again in it.
    /// </summary>
    public class TimeZoneForm : Form
    {
        public Form1 theForm;
        private readonly ComboBox zones = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 10), Width = 330 };

        public TimeZoneForm()
        {
            this.Text = "Time zone";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(440, 42);
            // Items are added in TimeZoneNames order, so a list position is the same index that is
            // stored and read back.
            zones.Items.AddRange(TimeZoneInformation.TimeZoneNames.Select(n => (object)TimeZoneInformation.GetTimeZone(n).DisplayName).ToArray());
            int index;
            // A missing, non-numeric or out-of-range stored value leaves nothing selected instead
            // of throwing. For example, a stored 5 with four zones is ignored.
            if (int.TryParse(Utilities.GetProperty("TIMEZONE"), out index) && index >= 0 && index < zones.Items.Count)
                zones.SelectedIndex = index;
            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(350, 9) };
            ok.Click += (sender, e) =>
            {
                Utilities.writeProperties(new Dictionary<string, string> { { "TIMEZONE", zones.SelectedIndex.ToString() } });
                // theForm is a public field that the opener sets. If it is null, the index is
                // still saved but no reformat is requested.
                if (theForm != null) theForm.mainGrid_reformat_times();
            };
            this.Controls.AddRange(new Control[] { zones, ok });
            this.AcceptButton = ok;
        }
    }
}
