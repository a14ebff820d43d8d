using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using BetBot;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The program's file, log, time, price and grid helpers. This part needs only the framework
    /// and Settings1; the parts that work on exchange types or Form1 state are the other
    /// Utilities.*.cs files.
    /// Options live in properties.conf in the working directory, one "KEY&lt;TAB&gt;value" line
    /// each, keys upper-cased. Their in-memory copy is Settings1.Default.Properties[KEY].DefaultValue,
    /// which GetProperty reads and readAllProperties, writeProperties and AddNewProperty fill.
    /// </summary>
    public static partial class Utilities
    {
        public enum ExportFileType { CSV, XLS }

        private const string PropertiesFile = "properties.conf";

        private static readonly CultureInfo culture_GB = CultureInfo.GetCultureInfo("en-GB");

        private static readonly object fileLock = new object();

        private static readonly object settingsLock = new object();

        #region properties

        /// <summary>
        /// Reads a properties file ("" is properties.conf); a missing file gives an empty map.
        /// With setsettings each value also becomes the key's Settings1 default.
        /// </summary>
        public static Dictionary<string, string> readAllProperties(string file = "", bool setsettings = true)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            if (file == "") file = PropertiesFile;
            lock (fileLock)
            {
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) properties[line.Substring(0, tab).ToUpper()] = line.Substring(tab + 1);
                    }
                }
            }
            if (setsettings)
            {
                foreach (KeyValuePair<string, string> kvp in properties) SetSetting(kvp.Key, kvp.Value);
            }
            return properties;
        }

        /// <summary>
        /// The value stored in properties.conf, or null when the key is not there.
        /// </summary>
        public static string readProperty(string key)
        {
            string value;
            return readAllProperties("", false).TryGetValue(key.ToUpper(), out value) ? value : null;
        }

        /// <summary>
        /// The value in memory: the last one read or written, else the Settings1 default; null for
        /// an unknown key.
        /// </summary>
        public static string GetProperty(string key)
        {
            lock (settingsLock)
            {
                SettingsProperty property = Settings1.Default.Properties[key.ToUpper()];
                return property == null || property.DefaultValue == null ? null : property.DefaultValue.ToString();
            }
        }

        /// <summary>
        /// Sets the given keys in a properties file ("" is properties.conf), keeping the others.
        /// With setsettings the values also become the keys' Settings1 defaults.
        /// </summary>
        public static void writeProperties(Dictionary<string, string> properties, bool setsettings = true, string file = "")
        {
            if (file == "") file = PropertiesFile;
            lock (fileLock)
            {
                Dictionary<string, string> all = readAllProperties(file, false);
                foreach (KeyValuePair<string, string> kvp in properties) all[kvp.Key.ToUpper()] = kvp.Value;
                File.WriteAllLines(file, all.Select(kvp => kvp.Key + "\t" + kvp.Value));
            }
            if (setsettings)
            {
                foreach (KeyValuePair<string, string> kvp in properties) SetSetting(kvp.Key.ToUpper(), kvp.Value);
            }
        }

        /// <summary>
        /// Registers options named after controls of form: a key missing from properties.conf is
        /// stored with its default, and the input of that name shows the stored value (a label
        /// or group keeps its text). An empty value shows the placeholder from shown instead.
        /// </summary>
        public static void AddNewProperty(Control form, Dictionary<string, string> defaults, Dictionary<string, string> shown)
        {
            Dictionary<string, string> stored = readAllProperties("", false);
            Dictionary<string, string> missing = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in defaults)
            {
                string value;
                if (!stored.TryGetValue(kvp.Key.ToUpper(), out value))
                {
                    value = kvp.Value;
                    missing[kvp.Key.ToUpper()] = value;
                }
                SetSetting(kvp.Key.ToUpper(), value);
                if (value == "" && shown.ContainsKey(kvp.Key)) value = shown[kvp.Key];
                Control[] found = form.Controls.Find(kvp.Key, true);
                if (found.Length > 0) SetControlValue(found[0], value);
            }
            if (missing.Count > 0) writeProperties(missing);
        }

        public static void SaveControlProperty(Control control)
        {
            SaveControlProperty(new List<Control> { control }, new Dictionary<string, string>());
        }

        /// <summary>
        /// Stores each control's value under its upper-cased name; a value equal to its
        /// placeholder in shown is stored as empty.
        /// </summary>
        public static void SaveControlProperty(List<Control> controls, Dictionary<string, string> shown)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (Control control in controls)
            {
                string value = GetControlValue(control);
                if (shown.ContainsKey(control.Name) && shown[control.Name] == value) value = "";
                properties[control.Name.ToUpper()] = value;
            }
            writeProperties(properties);
        }

        /// <summary>
        /// Merges a strategy file (properties.conf format) into properties.conf; a null path asks
        /// for the file.
        /// </summary>
        public static void LoadStrategy(string file, Form form)
        {
            if (file == null)
            {
                using (OpenFileDialog open = new OpenFileDialog() { Filter = "Strategy files (*.strategy)|*.strategy|All files (*.*)|*.*", RestoreDirectory = true })
                {
                    if (open.ShowDialog(form) != DialogResult.OK) return;
                    file = open.FileName;
                }
            }
            if (File.Exists(file)) writeProperties(readAllProperties(file, false));
        }

        /// <summary>
        /// Saves a copy of properties.conf as a strategy file chosen by the user.
        /// </summary>
        public static void SaveStrategy(Form form)
        {
            using (SaveFileDialog save = new SaveFileDialog() { Filter = "Strategy files (*.strategy)|*.strategy", DefaultExt = ".strategy", RestoreDirectory = true })
            {
                if (save.ShowDialog(form) != DialogResult.OK) return;
                lock (fileLock)
                {
                    File.Copy(Path.GetFullPath(PropertiesFile), save.FileName, true);
                }
            }
        }

        /// <summary>
        /// Among the "stake_plan_" controls under parent, shows those in controls (none when it
        /// is null: a plan with no controls of its own) and disables those in disabled.
        /// </summary>
        public static void EnableStakePlanControls(Control parent, string[] controls, string[] disabled)
        {
            foreach (Control control in parent.Controls)
            {
                if (control.Name.StartsWith("stake_plan_"))
                {
                    control.Visible = controls != null && controls.Contains(control.Name);
                    control.Enabled = !disabled.Contains(control.Name);
                }
                EnableStakePlanControls(control, controls, disabled);
            }
        }

        private static void SetSetting(string key, string value)
        {
            lock (settingsLock)
            {
                SettingsProperty property = Settings1.Default.Properties[key];
                if (property == null)
                {
                    property = new SettingsProperty(key);
                    Settings1.Default.Properties.Add(property);
                }
                property.DefaultValue = value;
            }
        }

        public static string GetControlValue(Control control)
        {
            if (control is CheckBox) return ((CheckBox)control).Checked ? "1" : "0";
            if (control is RadioButton) return ((RadioButton)control).Checked ? "1" : "0";
            if (control is NumericUpDown) return ((NumericUpDown)control).Value.ToString(culture_GB);
            if (control is DateTimePicker) return ((DateTimePicker)control).Value.ToString("HH:mm:ss", culture_GB);
            if (control is ComboBox && ((ComboBox)control).SelectedItem != null) return ((ComboBox)control).SelectedItem.ToString();
            return control.Text;
        }

        private static void SetControlValue(Control control, string value)
        {
            decimal number;
            DateTime time;
            if (control is CheckBox) ((CheckBox)control).Checked = value == "1";
            else if (control is RadioButton) ((RadioButton)control).Checked = value == "1";
            else if (control is NumericUpDown)
            {
                NumericUpDown box = (NumericUpDown)control;
                if (decimal.TryParse(value, NumberStyles.Number, culture_GB, out number)) box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, number));
            }
            else if (control is DateTimePicker)
            {
                if (DateTime.TryParse(value, culture_GB, DateTimeStyles.None, out time)) ((DateTimePicker)control).Value = time;
            }
            else if (control is ComboBox && ((ComboBox)control).Items.Contains(value)) ((ComboBox)control).SelectedItem = value;
            else if (control is TextBoxBase) control.Text = value;
        }

        #endregion

        #region logs

        /// <summary>
        /// Appends text to a file; a null file is the log of the day the program shows. Logging
        /// never throws.
        /// </summary>
        public static void write(string text, string file = null)
        {
            if (file == null) DayLogFile(ref file);
            try
            {
                lock (fileLock)
                {
                    File.AppendAllText(file, text);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Names the day log that write uses for a null file (Utilities.Form1.cs).
        /// </summary>
        static partial void DayLogFile(ref string file);

        /// <summary>
        /// Like write, with the time of day put after the text's leading line breaks.
        /// </summary>
        public static void writeT(string text, string file)
        {
            string body = text.TrimStart('\n');
            write(text.Substring(0, text.Length - body.Length) + DateTime.Now.ToString("HH:mm:ss.fff", culture_GB) + " " + body, file);
        }

        /// <summary>
        /// Logs an exception to this week's debug file.
        /// </summary>
        public static void Exc(Exception exc)
        {
            write("\n" + DateTime.Now.ToLongTimeString() + ": " + (exc.TargetSite == null ? "" : exc.TargetSite.Name) + " :: " + exc.Source + "\n" + exc.Message + "\n" + exc.StackTrace + exc.InnerException + "\n", "debug_" + GetWeekNumber(DateTime.Now) + ".txt");
        }

        public static int GetWeekNumber(DateTime date)
        {
            return culture_GB.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Sums up a day log: "pl" is the P/L of its settled markets (the last "pl" line of each),
        /// "nomarkets" their number, "maxloss" the deepest the running total went below zero, and
        /// "sim" is 1 when its bets were simulated.
        /// </summary>
        public static Dictionary<string, float> AnalizeLogs(string file)
        {
            Dictionary<int, double> pl = new Dictionary<int, double>();
            double maxloss = 0;
            bool sim = false;
            foreach (string[] row in ReadLogRows(file))
            {
                int market;
                double value;
                if (row[0] == "pl" && row.Length > 2 && int.TryParse(row[1], out market) && double.TryParse(row[2], NumberStyles.Float, culture_GB, out value))
                {
                    pl[market] = value;
                    maxloss = Math.Max(maxloss, -pl.Values.Sum());
                }
                else if (row[0] == "Place" && row.Length > 2 && row[2] == "SIM")
                {
                    sim = true;
                }
            }
            return new Dictionary<string, float>
            {
                { "maxloss", (float)maxloss },
                { "pl", (float)pl.Values.Sum() },
                { "nomarkets", pl.Count },
                { "sim", sim ? 1 : 0 }
            };
        }

        /// <summary>
        /// The P/L per market ([0], "pl" lines) and the reinvested part ([1], "pl_reinvest"
        /// lines) logged on a day; the last line of a market wins.
        /// </summary>
        public static Dictionary<int, double>[] ReadPL(DateTime day)
        {
            Dictionary<int, double>[] pl = new Dictionary<int, double>[] { new Dictionary<int, double>(), new Dictionary<int, double>() };
            foreach (string[] row in ReadLogRows(DayLog(day)))
            {
                int market;
                double value;
                if ((row[0] == "pl" || row[0] == "pl_reinvest") && row.Length > 2 && int.TryParse(row[1], out market) && double.TryParse(row[2], NumberStyles.Float, culture_GB, out value))
                {
                    pl[row[0] == "pl" ? 0 : 1][market] = value;
                }
            }
            return pl;
        }

        /// <summary>
        /// The last "next_stake" [0] and "next_stakeAU" [1] logged on a day, and [2] 1.0 when the
        /// log ends with "_anchor".
        /// </summary>
        public static double?[] ReadNextStake(DateTime day)
        {
            double?[] stakes = new double?[3];
            foreach (string[] row in ReadLogRows(DayLog(day)))
            {
                double value;
                if (row.Length > 1 && (row[0] == "next_stake" || row[0] == "next_stakeAU") && double.TryParse(row[1], NumberStyles.Float, culture_GB, out value))
                {
                    stakes[row[0] == "next_stake" ? 0 : 1] = value;
                }
                stakes[2] = row[0] == "_anchor" ? 1.0 : (double?)null;
            }
            return stakes;
        }

        private static string DayLog(DateTime day)
        {
            return "log" + day.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".txt";
        }

        private static IEnumerable<string[]> ReadLogRows(string file)
        {
            string[] lines;
            lock (fileLock)
            {
                lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            }
            return lines.Where(line => line.Trim() != "").Select(line => line.Split('\t'));
        }

        #endregion

        #region time

        private static readonly TimeZoneInfo London = FindLondon();

        private static TimeZoneInfo FindLondon()
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById("Europe/London");
            }
            catch (TimeZoneNotFoundException)
            {
                return TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
            }
        }

        /// <summary>
        /// UK time (GMT, or BST in summer) of a local or UTC time; an unspecified kind counts as
        /// UTC.
        /// </summary>
        public static DateTime ToBST(DateTime time)
        {
            if (time.Kind == DateTimeKind.Unspecified) time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(time, London), DateTimeKind.Unspecified);
        }

        public static bool IsToday(DateTime day)
        {
            return day.Date == ToBST(DateTime.Now).Date;
        }

        #endregion

        #region prices

        /// <summary>
        /// The exchange's price ladder, 1.01 to 1000, in its tick steps.
        /// </summary>
        private static readonly double[] Ladder = BuildLadder();

        private static double[] BuildLadder()
        {
            decimal[,] steps = { { 2, 0.01m }, { 3, 0.02m }, { 4, 0.05m }, { 6, 0.1m }, { 10, 0.2m }, { 20, 0.5m }, { 30, 1 }, { 50, 2 }, { 100, 5 }, { 1000, 10 } };
            List<double> ladder = new List<double>();
            decimal price = 1.01m;
            for (int i = 0; i < steps.GetLength(0); i++)
            {
                for (; price < steps[i, 0]; price += steps[i, 1]) ladder.Add((double)price);
            }
            ladder.Add(1000);
            return ladder.ToArray();
        }

        private static int LadderIndex(double price)
        {
            int index = Array.BinarySearch(Ladder, price);
            if (index >= 0) return index;
            index = ~index;
            if (index == 0) return 0;
            if (index == Ladder.Length) return Ladder.Length - 1;
            return price - Ladder[index - 1] <= Ladder[index] - price ? index - 1 : index;
        }

        /// <summary>
        /// The nearest price on the ladder.
        /// </summary>
        public static double RoundPrices(double price)
        {
            return Ladder[LadderIndex(price)];
        }

        /// <summary>
        /// The ladder price ticks steps away from price (up for positive ticks), kept within
        /// 1.01 to 1000; 0 ticks rounds onto the ladder.
        /// </summary>
        public static double GetDriftedPrice(double price, int ticks)
        {
            return Ladder[Math.Max(0, Math.Min(Ladder.Length - 1, LadderIndex(price) + ticks))];
        }

        /// <summary>
        /// Selection ids by favourite rank (lowest price first; unpriced runners left out): count
        /// of them from rank from (0 is the favourite). exclude_first_fav drops the favourite,
        /// include_first_fav 1 adds it.
        /// </summary>
        public static int[] GetTheFavourites(Dictionary<int, double> prices, int from, int count, bool exclude_first_fav = false, int include_first_fav = 0)
        {
            if (prices == null) return new int[0];
            List<int> ranked = prices.Where(p => p.Value > 0).OrderBy(p => p.Value).Select(p => p.Key).ToList();
            List<int> favourites = ranked.Skip(from).Take(count).ToList();
            if (ranked.Count > 0 && exclude_first_fav) favourites.Remove(ranked[0]);
            if (ranked.Count > 0 && include_first_fav == 1 && !favourites.Contains(ranked[0])) favourites.Insert(0, ranked[0]);
            return favourites.ToArray();
        }

        /// <summary>
        /// The selection at favourite rank (0 is the favourite), or 0 when there is none.
        /// </summary>
        public static int GetTheFavourite(Dictionary<int, double> prices, int rank)
        {
            return GetTheFavourites(prices, rank, 1).FirstOrDefault();
        }

        /// <summary>
        /// The book: the sum of 1/price over the priced runners (1.0 is a 100% book), 0 when none
        /// is priced.
        /// </summary>
        public static double GetBookPercentage(Dictionary<int, double> prices)
        {
            return GetBookPercentage(prices.Values.ToArray());
        }

        public static double GetBookPercentage(double[] prices)
        {
            return prices.Where(p => p > 0).Sum(p => 1 / p);
        }

        /// <summary>
        /// How far the lay price is above the back price, in percent of the back price; null
        /// when either is missing.
        /// </summary>
        public static double? CheckLayBackRatio(double layprice, double backprice)
        {
            if (layprice <= 0 || backprice <= 0) return null;
            return (layprice - backprice) / backprice * 100;
        }

        public static KeyValuePair<int, double> FindMaximumValue(Dictionary<int, double> values)
        {
            return values.OrderByDescending(v => v.Value).FirstOrDefault();
        }

        #endregion

        #region parsing and grids

        /// <summary>
        /// Reads the program's data files: one row per line, fields separated by ';' and
        /// optionally in double quotes. Columns are strings named Column1, Column2 and so on.
        /// </summary>
        public static DataTable ParseCSV(string content)
        {
            DataTable table = new DataTable();
            foreach (string line in content.Split('\n'))
            {
                if (line.Trim() == "") continue;
                List<string> fields = new List<string>();
                StringBuilder field = new StringBuilder();
                bool quoted = false;
                foreach (char c in line.TrimEnd('\r'))
                {
                    if (c == '"') quoted = !quoted;
                    else if (c == ';' && !quoted)
                    {
                        fields.Add(field.ToString());
                        field.Clear();
                    }
                    else field.Append(c);
                }
                fields.Add(field.ToString());
                while (table.Columns.Count < fields.Count) table.Columns.Add();
                table.Rows.Add(fields.ToArray());
            }
            return table;
        }

        /// <summary>
        /// Rewrites a column of UK-format times ("dd/MM/yyyy HH:mm:ss") as "yyyy/MM/dd HH:mm:ss",
        /// which sorts as text in time order, or back when sortable is false.
        /// </summary>
        public static void ChangeToSortableDate(ref DataTable table, string column, bool sortable)
        {
            if (!table.Columns.Contains(column)) return;
            foreach (DataRow row in table.Rows)
            {
                DateTime time;
                if (DateTime.TryParse(row[column].ToString(), culture_GB, DateTimeStyles.None, out time))
                {
                    row[column] = time.ToString(sortable ? "yyyy/MM/dd HH:mm:ss" : "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Reads grid values stored as "row_column_value" entries separated by ',' into one int
        /// array of the given width per row.
        /// </summary>
        public static List<int[]> ParseGridValues(string values, int columns)
        {
            List<int[]> rows = new List<int[]>();
            foreach (string entry in (values ?? "").Split(','))
            {
                string[] parts = entry.Split('_');
                int row, column, value;
                if (parts.Length != 3 || !int.TryParse(parts[0], out row) || !int.TryParse(parts[1], out column) || !int.TryParse(parts[2], out value)) continue;
                while (rows.Count <= row) rows.Add(new int[columns]);
                if (column < columns) rows[row][column] = value;
            }
            return rows;
        }

        /// <summary>
        /// Stores a grid's cells as "row_column_value" entries under key: a check box as 1/0, a
        /// combo box as the index of its item, other cells as their whole number. With
        /// separateline each row goes to its own key, key_row.
        /// </summary>
        public static void SaveGridValues(DataGridView grid, string key, bool separateline = false)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            List<string> entries = new List<string>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow) continue;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    int value;
                    if (cell is DataGridViewCheckBoxCell) value = true.Equals(cell.Value) ? 1 : 0;
                    else if (cell is DataGridViewComboBoxCell) value = ((DataGridViewComboBoxCell)cell).Items.IndexOf(cell.Value);
                    else if (cell.Value == null || !int.TryParse(cell.Value.ToString(), out value)) continue;
                    if (value >= 0) entries.Add(row.Index + "_" + cell.ColumnIndex + "_" + value);
                }
                if (separateline)
                {
                    properties[key + "_" + row.Index] = string.Join(",", entries);
                    entries.Clear();
                }
            }
            if (!separateline) properties[key] = string.Join(",", entries);
            writeProperties(properties);
        }

        /// <summary>
        /// Fills a grid from the entries SaveGridValues stored under key.
        /// </summary>
        public static void LoadGridValues(DataGridView grid, string key)
        {
            grid.Rows.Clear();
            List<int[]> rows = ParseGridValues(GetProperty(key), grid.Columns.Count);
            foreach (int[] values in rows)
            {
                DataGridViewRow row = grid.Rows[grid.Rows.Add()];
                for (int i = 0; i < values.Length; i++)
                {
                    DataGridViewCell cell = row.Cells[i];
                    if (cell is DataGridViewCheckBoxCell) cell.Value = values[i] == 1;
                    else if (cell is DataGridViewComboBoxCell) cell.Value = values[i] < ((DataGridViewComboBoxCell)cell).Items.Count ? ((DataGridViewComboBoxCell)cell).Items[values[i]] : null;
                    else cell.Value = values[i].ToString();
                }
            }
        }

        /// <summary>
        /// Saves a grid as CSV (a header of column names, then one line per row, fields separated
        /// by ';', a ';' inside a value written "\;") or as an XLS sheet (an HTML table, which
        /// spreadsheets open). A null file asks where, offering data&lt;datestamp&gt;.
        /// </summary>
        public static void ExportGridToCSV(DataGridView grid, string file, ExportFileType type, string datestamp)
        {
            string extension = type == ExportFileType.CSV ? ".csv" : ".xls";
            if (file == null)
            {
                using (SaveFileDialog save = new SaveFileDialog() { Filter = (type == ExportFileType.CSV ? "CSV files (*.csv)|*.csv" : "Excel files (*.xls)|*.xls"), FileName = "data" + datestamp + extension, RestoreDirectory = true })
                {
                    if (save.ShowDialog() != DialogResult.OK) return;
                    file = save.FileName;
                }
            }
            List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>().ToList();
            List<DataGridViewRow> rows = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
            StringBuilder text = new StringBuilder();
            if (type == ExportFileType.CSV)
            {
                text.Append(string.Join(";", columns.Select(c => c.Name)) + "\n");
                foreach (DataGridViewRow row in rows)
                {
                    text.Append(string.Join(";", columns.Select(c => Convert.ToString(row.Cells[c.Index].Value, culture_GB).Replace(";", "\\;"))) + "\n");
                }
            }
            else
            {
                text.Append("<table>\n<tr>" + string.Concat(columns.Select(c => "<th>" + WebUtility.HtmlEncode(c.HeaderText) + "</th>")) + "</tr>\n");
                foreach (DataGridViewRow row in rows)
                {
                    text.Append("<tr>" + string.Concat(columns.Select(c => "<td>" + WebUtility.HtmlEncode(Convert.ToString(row.Cells[c.Index].Value, culture_GB)) + "</td>")) + "</tr>\n");
                }
                text.Append("</table>\n");
            }
            lock (fileLock)
            {
                File.WriteAllText(file, text.ToString());
            }
        }

        /// <summary>
        /// Sets a control's property on the control's own thread.
        /// </summary>
        public static void SetControlPropertyThreadSafe(Control control, string property, object value)
        {
            if (control.InvokeRequired)
            {
                control.Invoke((MethodInvoker)delegate { SetControlPropertyThreadSafe(control, property, value); });
                return;
            }
            control.GetType().GetProperty(property).SetValue(control, value, null);
        }

        /// <summary>
        /// Writes a time-ordered copy of a recorded data file, file + ".sorted": its lines sorted
        /// by the time in their first tab-separated field, lines without one first.
        /// </summary>
        public static void sortDataFile(string file)
        {
            File.WriteAllLines(file + ".sorted", File.ReadAllLines(file).OrderBy(line =>
            {
                DateTime time;
                return DateTime.TryParse(line.Split('\t')[0], culture_GB, DateTimeStyles.None, out time) ? time : DateTime.MinValue;
            }));
        }


        /// <summary>
        /// The records of a Betfair market list (':' between records, '~' between fields).
        /// </summary>
        private static IEnumerable<List<string>> MarketRecords(string data)
        {
            return SplitEscaped(data, ':', false).Where(r => r != "").Select(r => SplitEscaped(r, '~', true));
        }

        /// <summary>
        /// Splits Betfair's compressed text at separators that no '\' escapes (a '\' escapes only
        /// ':' and '~'; menu paths keep theirs); unescape drops the escapes from the parts.
        /// </summary>
        private static List<string> SplitEscaped(string text, char separator, bool unescape)
        {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length && (text[i + 1] == ':' || text[i + 1] == '~'))
                {
                    if (!unescape) part.Append(text[i]);
                    part.Append(text[++i]);
                }
                else if (text[i] == separator)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else part.Append(text[i]);
            }
            parts.Add(part.ToString());
            return parts;
        }

        #endregion

        #region races and results

        /// <summary>
        /// The race number of a market name such as "R3 480m", or "" when it has none.
        /// </summary>
        public static string GetRaceNumber(string marketname)
        {
            Match match = Regex.Match(marketname, @"^R(\d+)\b");
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>
        /// The trap (saddle cloth) number that starts a runner name such as "3. Name", or 0.
        /// </summary>
        public static int GetTrapFromName(string name)
        {
            Match match = Regex.Match(name, @"^\s*(\d+)\.");
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        /// <summary>
        /// The selection id of the runner in trap, from selection id to runner name; 0 when none.
        /// </summary>
        public static int GetSelectionByTrap(Dictionary<int, string> runners, int trap)
        {
            if (runners == null) return 0;
            return runners.FirstOrDefault(r => GetTrapFromName(r.Value) == trap).Key;
        }

        /// <summary>
        /// The short venue code Betfair names a greyhound venue by, for a lower-case full venue
        /// name ("romford" gives "romf"); other names come back unchanged.
        /// </summary>
        public static string BetfairToFullnameName(string name)
        {
            KeyValuePair<string, string> venue = Abbreviations.UK_G.FirstOrDefault(v => v.Value.ToLower() == name);
            return venue.Key == null ? name : venue.Key.ToLower();
        }

        /// <summary>
        /// True when the opponents match pairwise: each name list shares a word with its
        /// counterpart, case ignored ("R. Federer" and "Roger Federer").
        /// </summary>
        public static bool MatchMarketFromOpponents(List<string>[] opponents1, List<string>[] opponents2)
        {
            if (opponents1.Length != opponents2.Length) return false;
            for (int i = 0; i < opponents1.Length; i++)
            {
                List<string> words = opponents2[i].Select(w => w.Trim('.').ToLower()).Where(w => w.Length > 1).ToList();
                if (!opponents1[i].Any(w => words.Contains(w.Trim('.').ToLower()))) return false;
            }
            return true;
        }

        /// <summary>
        /// Records a market as closed, and with a result type asks for its result, or with
        /// resultknown drops that request.
        /// </summary>
        public static void CloseMarket(ref List<int> closedMarkets, int marketId, ref Dictionary<int, List<int>> requestResults, int? resulttype, bool resultknown = false)
        {
            if (!closedMarkets.Contains(marketId)) closedMarkets.Add(marketId);
            if (resulttype.HasValue) DoRequestResult(marketId, ref requestResults, resulttype, resultknown);
        }

        /// <summary>
        /// Adds a market to the result requests of its type (requestResults[type]), or removes it.
        /// </summary>
        public static void DoRequestResult(int marketId, ref Dictionary<int, List<int>> requestResults, int? resulttype, bool remove)
        {
            if (!resulttype.HasValue) return;
            if (!requestResults.ContainsKey(resulttype.Value)) requestResults.Add(resulttype.Value, new List<int>());
            if (remove) requestResults[resulttype.Value].Remove(marketId);
            else if (!requestResults[resulttype.Value].Contains(marketId)) requestResults[resulttype.Value].Add(marketId);
        }

        #endregion

        #region other

        /// <summary>
        /// An amount in the account currency, for example "£2.50" or "-€1.00"; "--" for none.
        /// </summary>
        public static string ShowWithCurrency(double? amount, string currency)
        {
            if (!amount.HasValue) return "--";
            string symbol = currency == "GBP" ? "£" : currency == "EUR" ? "€" : currency == "USD" ? "$" : (currency + " ");
            return (amount.Value < 0 ? "-" : "") + symbol + Math.Abs(amount.Value).ToString("0.00", culture_GB);
        }

        public static string ImplodeList<T>(string separator, IEnumerable<T> list)
        {
            return string.Join(separator, list);
        }

        /// <summary>
        /// A copy of the dictionary; none (null) for none.
        /// </summary>
        public static Dictionary<TKey, TValue> CloneDictionary<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
        {
            return dictionary == null ? null : new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Removes repeated values, keeping the first of each.
        /// </summary>
        public static void removeDuplicates(ref List<int> list)
        {
            list = list.Distinct().ToList();
        }

        /// <summary>
        /// The whole numbers among the strings; others (such as "") are skipped.
        /// </summary>
        public static int[] StringArToIntAr(string[] strings)
        {
            List<int> numbers = new List<int>();
            foreach (string s in strings)
            {
                int n;
                if (int.TryParse(s, out n)) numbers.Add(n);
            }
            return numbers.ToArray();
        }

        /// <summary>
        /// A list as one line of XML, as sent between instances; DeserilizeList reads it back.
        /// </summary>
        public static string SerilizeList<T>(List<T> list)
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings() { OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.Entitize }))
            {
                new XmlSerializer(typeof(List<T>)).Serialize(writer, list);
            }
            return xml.ToString();
        }

        public static List<T> DeserilizeList<T>(string xml)
        {
            return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(new StringReader(xml));
        }

        public static string HttpPost(string url, string data)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, data);
            }
        }

        /// <summary>
        /// The response headers of a HEAD request.
        /// </summary>
        public static WebHeaderCollection GetHeadContent(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            using (WebResponse response = request.GetResponse())
            {
                return response.Headers;
            }
        }

        #endregion
    }
}
