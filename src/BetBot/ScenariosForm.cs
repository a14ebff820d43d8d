/*
 * Lets the user edit extra betting scenarios, where each grid row picks a favourite position (1st
 * to 24th), a comparison operator and an odds value. On load, the EXTRA_SCENARIOS_DETAILS property
 * is read as comma-separated "row_column_itemIndex" triples and used to fill the grid. Apply
 * checks every row, turns the grid back into that format, saves it, and rebuilds
 * Form1.extrascenarios_list. The Apply button is turned on by cell edits or row deletions, and
 * turned off after loading and after a successful save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CSharpAPI5.Utils;
using CSharpAPI5;

namespace BetBot
{
    public partial class ScenariosForm : Form
    {
        public ScenariosForm()
        {
            InitializeComponent();
        }

        private void ScenariosForm_Load(object sender, EventArgs e)
        {
            string s = "";
            for(int i = 1; i <= 24; i++)
            {
                s = i.ToString();
                if (((i) == 1) || ((i) == 11) || ((i) == 21))
                    s += "st";
                else if (((i) == 2) || ((i) == 12) || ((i) == 22))
                    s += "nd";
                else if (((i) == 3) || ((i) == 13) || ((i) == 23))
                    s += "rd";
                else
                    s += "th";
                // The item at index n is position n+1, so a stored index of 2 means "3rd".
                ifav.Items.Add(s);
            }
            // Saved values are indexes into this list, so Form1.CommonOddsCol must keep the same
            // order it had when the values were saved.
            object[] arr = new object[Form1.CommonOddsCol.Count];
            Form1.CommonOddsCol.CopyTo(arr, 0);
            odds.Items.AddRange(arr);

            List<int[]> scenarios = new List<int[]>();
            string scenariosprop = Utilities.readProperty("EXTRA_SCENARIOS_DETAILS");
            // For example, "0_0_2,0_1_0,0_2_5" becomes row 0 = {2, 0, 5}. Parts with fewer than
            // three fields, such as an empty property, are skipped.
            string[] scenariorows = scenariosprop.Split(',');
            foreach(string scenariorow in scenariorows)
            {
                string[] inds = scenariorow.Split('_');
                if (inds.Length > 2)
                {
                    // A new row is added only when the row index reaches the current count, so
                    // entries must come in ascending row order with no gaps; otherwise the next
                    // line indexes past the list.
                    if (scenarios.Count <= (int.Parse(inds[0])))
                        scenarios.Add(new int[3]);
                    scenarios[(int.Parse(inds[0]))][(int.Parse(inds[1]))] = int.Parse(inds[2]);
                }
            }
            for(int i = 0; i < scenarios.Count; i++)
            {
                extrascenarios_grid.Rows.Add();
                DataGridViewRow r = extrascenarios_grid.Rows[i];
                for(int j = 0; j < scenarios[i].Length; j++)
                {
                    DataGridViewComboBoxCell c = (DataGridViewComboBoxCell) r.Cells[j];
                    // Columns 0 to 2 are the three combo columns in grid order, and each stored
                    // number picks that cell's item by index.
                    c.Value = c.Items[scenarios[i][j]];
                }
                ((DataGridViewButtonCell)r.Cells[3]).Value = "x";
            }
            // Setting values in code raises no CellEndEdit, so Apply starts off turned off until
            // the user changes something.
            b_applyScenarios.Enabled = false;
            extrascenarios_grid.EditMode = DataGridViewEditMode.EditOnEnter;
        }

        static System.Globalization.CultureInfo culture_GB = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag("en-GB"); 

        private void b_applyScenarios_Click(object sender, EventArgs e)
        {
            bool flag = false;
            List<Dictionary<int, int>> values = new List<Dictionary<int, int>>();
            // A row with any empty combo cell is marked red and stops the save. The placeholder
            // new row only adds an empty dictionary, which writes nothing.
            foreach(DataGridViewRow r in extrascenarios_grid.Rows)
            {
                values.Add(new Dictionary<int, int>());
                for (int i = 0; i < r.Cells.Count; i++)
                {
                    if(r.Cells[i] is DataGridViewComboBoxCell)
                    {
                        DataGridViewComboBoxCell c = ((DataGridViewComboBoxCell) r.Cells[i]);
                        if ((c.Value == null) && (!r.IsNewRow))
                        { 
                            c.Style.BackColor = Color.Red;
                            flag = true;
                        }
                        else
                        {
                            c.Style.BackColor = Color.White;
                            if (!r.IsNewRow)
                                values[values.Count - 1][c.ColumnIndex] = c.Items.IndexOf(c.Value);
                        }
                    }
                }
            }
            if (flag)
                return;
            Dictionary<string, string> updates = new Dictionary<string, string>();

            string smallvalstring = "";
            // Row 0 with 3rd, ">=" and odds index 5 gives "0_0_2,0_1_0,0_2_5,", and the trailing
            // comma is removed below.
            for (int i = 0; i < values.Count; i++)
            {
                foreach (KeyValuePair<int, int> kvp in values[i])
                    smallvalstring += i.ToString() + "_" + kvp.Key.ToString() + "_" + kvp.Value.ToString() + ",";
            }
            if (smallvalstring.Length > 2)
                updates.Add("EXTRA_SCENARIOS_DETAILS", smallvalstring.Remove(smallvalstring.Length - 1));
            else
                updates.Add("EXTRA_SCENARIOS_DETAILS", "");
            Utilities.writeProperties(updates);
            // Also puts the new string into the settings property's DefaultValue.
            Settings1.Default.Properties["EXTRA_SCENARIOS_DETAILS"].DefaultValue = updates["EXTRA_SCENARIOS_DETAILS"];
            // Three is the width of each row, matching the three combo columns.
            Form1.extrascenarios_list = Utilities.ParseGridValues(updates["EXTRA_SCENARIOS_DETAILS"], 3);
            b_applyScenarios.Enabled = false;
        }

        private void extrascenarios_grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            b_applyScenarios.Enabled = true;
        }

        private void extrascenarios_grid_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            b_applyScenarios.Enabled = true;
        }

        private void extrascenarios_grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 3 is the delete button. Header clicks (row -1) and the placeholder new row
            // are ignored, and the removal raises RowsRemoved, which turns Apply on.
            if ((e.ColumnIndex == 3) && (e.RowIndex >= 0) && !extrascenarios_grid.Rows[e.RowIndex].IsNewRow)
            {
                extrascenarios_grid.Rows.RemoveAt(e.RowIndex);
            }
        }

        /// <summary>
        /// Gives the delete button its "x" label in each row as it is added, including the
        /// placeholder row.
        /// </summary>
        private void extrascenarios_grid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            ((DataGridViewButtonCell)extrascenarios_grid.Rows[e.RowIndex].Cells[3]).Value = "x";
        }

        /// <summary>
        /// Sets the label again every time the row is painted.
        /// </summary>
        private void extrascenarios_grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            ((DataGridViewButtonCell)extrascenarios_grid.Rows[e.RowIndex].Cells[3]).Value = "x";
        }
    }
}
