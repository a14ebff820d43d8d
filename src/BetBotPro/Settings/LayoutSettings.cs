/*
 * Stores one docking layout per instance name in a SQLite table under the application's data
 * folder and returns it as a LayoutSettingVariables object. Each public operation opens its own
 * connection, creates the table if needed, runs all its steps in one transaction and then reads
 * the instance's rows back. Get only reads, Reset first deletes the instance's rows, and Save
 * deletes them and inserts the caller's docking text. Whenever the read-back finds nothing, a
 * default row is built from an XML file chosen by screen height, inserted and read again. Two
 * bindable checkbox row types sit alongside.
 */
using System;
using System.Linq;
using BetBotPro.Models;
using System.Collections.Generic;
using System.IO;

using System.Windows;
using System.Data.SQLite;
using System.Data;

namespace BetBotPro.Settings
{
    public class LayoutSettings
    {
        /// <summary>
        /// Public, so the schema text can be used outside this class; LayoutIndex is the only key,
        /// so the schema itself does not stop several rows sharing one Instance.
        /// </summary>
        public string sqlCreateTable = @"CREATE TABLE IF NOT EXISTS tblLayout (
                                LayoutIndex INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                                Instance STRING NOT NULL,
                                LayoutDesc STRING NOT NULL,
                                LayoutDocking STRING
                                )";

        private string sqlSelect = "SELECT * FROM tblLayout WHERE Instance = @Instance";
        private string sqlDelete = "DELETE FROM tblLayout WHERE Instance = @Instance";
        /// <summary>
        /// Removes this table's entry from SQLite's AUTOINCREMENT bookkeeping, so the next insert
        /// gets one more than the largest LayoutIndex still present rather than continuing the old
        /// count.
        /// </summary>
        private string sqlResetAutoIncrement = "DELETE FROM sqlite_sequence WHERE NAME = 'tblLayout'";

        private string sqlInsert = @"INSERT INTO tblLayout (
                            Instance,
                            LayoutDesc,
                            LayoutDocking
                            ) VALUES (
                            @Instance,
                            @LayoutDesc,
                            @LayoutDocking
                            )";

        /// <summary>
        /// Returns the stored layout for instanceName, inserting a default row first when none
        /// exists, so the first call for a new instance yields the default docking text.
        /// </summary>
        public LayoutSettingVariables GetLayoutSettings(string instanceName)
        {
            // The database is AppDataPath\db\Settings.db; the folder is created on demand because
            // SQLite creates a missing database file but not a missing directory.
            string dbFolder = System.IO.Path.Combine(BetBotProVersion.AppDataPath, "db\\");
            if (!Directory.Exists(dbFolder))
            {
                Directory.CreateDirectory(dbFolder);
            }
            DataTable dt = new DataTable();
            string dbFile = "Settings.db";

            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + dbFolder + dbFile + ";Version=3;"))
            {
                cnn.Open();
                // Table creation, lookup and any default insert commit together; if a step throws,
                // the transaction is disposed without Commit and its changes are discarded.
                using (SQLiteTransaction tran = cnn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, cnn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        // Reads the instance's rows; on an empty result it inserts the default row
                        // and goes round again, so dt holds at least one row when the loop ends.
                        // DataTable.Load appends, so the second pass fills the same table.
                        while (dt.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            using (var rdr = cmd.ExecuteReader()) { dt.Load(rdr); }
                            if (dt.Rows.Count == 0)
                            {
                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.AddRange(DefaultSystemParameters(instanceName).ToArray());
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    tran.Commit();
                }
            }

            // Only the first returned row is used, and the grid-view properties of the result are
            // left null.
            var instance = dt.Rows[0];

            return new LayoutSettingVariables() { Instance = instance["Instance"].ToString(), LayoutDesc = instance["LayoutDesc"].ToString(), LayoutDocking = instance["LayoutDocking"].ToString() };
        }

        /// <summary>
        /// Deletes the instance's stored layout and returns a freshly inserted default, built from
        /// the current screen height.
        /// </summary>
        public LayoutSettingVariables ResetLayoutSettings(string instanceName)
        {
            string dbFolder = System.IO.Path.Combine(BetBotProVersion.AppDataPath, "db\\");
            if (!Directory.Exists(dbFolder))
            {
                Directory.CreateDirectory(dbFolder);
            }
            DataTable dt = new DataTable();
            string dbFile = "Settings.db";

            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + dbFolder + dbFile + ";Version=3;"))
            {
                cnn.Open();
                using (SQLiteTransaction tran = cnn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, cnn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        cmd.ExecuteNonQuery();

                        // Deleting before the lookup leaves the select below empty, so the loop
                        // inserts the default row and then reads it back.
                        cmd.CommandText = sqlDelete;
                        cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = sqlResetAutoIncrement;
                        cmd.ExecuteNonQuery();

                        while (dt.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            using (var rdr = cmd.ExecuteReader()) { dt.Load(rdr); }
                            if (dt.Rows.Count == 0)
                            {
                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.AddRange(DefaultSystemParameters(instanceName).ToArray());
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    tran.Commit();
                }
            }

            var instance = dt.Rows[0];

            return new LayoutSettingVariables() { Instance = instance["Instance"].ToString(), LayoutDesc = instance["LayoutDesc"].ToString(), LayoutDocking = instance["LayoutDocking"].ToString() };
        }


        /// <summary>
        /// Replaces the instance's stored row with one holding the caller's LayoutDocking and
        /// returns the row as read back; only LayoutDocking is taken from layoutSettingVariables.
        /// </summary>
        public LayoutSettingVariables SaveLayoutSettings(LayoutSettingVariables layoutSettingVariables, string instanceName)
        {
            string dbFolder = System.IO.Path.Combine(BetBotProVersion.AppDataPath, "db\\");
            if (!Directory.Exists(dbFolder))
            {
                Directory.CreateDirectory(dbFolder);
            }
            DataTable dt = new DataTable();
            string dbFile = "Settings.db";
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + dbFolder + dbFile + ";Version=3;"))
            {
                cnn.Open();
                using (SQLiteTransaction tran = cnn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, cnn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = sqlDelete;
                        cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = sqlResetAutoIncrement;
                        cmd.ExecuteNonQuery();

                        // The caller's row is inserted before the read-back, so the loop normally
                        // finds it on the first pass; its default insert runs only if nothing was
                        // found.
                        cmd.CommandText = sqlInsert;
                        cmd.Parameters.AddRange(UserSystemParameters(layoutSettingVariables, instanceName).ToArray());
                        cmd.ExecuteNonQuery();

                        while (dt.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            using (var rdr = cmd.ExecuteReader()) { dt.Load(rdr); }
                            if (dt.Rows.Count == 0)
                            {
                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.AddRange(DefaultSystemParameters(instanceName).ToArray());
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    tran.Commit();
                }
            }

            var instance = dt.Rows[0];

            return new LayoutSettingVariables() { Instance = instance["Instance"].ToString(), LayoutDesc = instance["LayoutDesc"].ToString(), LayoutDocking = instance["LayoutDocking"].ToString() };

        }


        /// <summary>
        /// Builds insert parameters for a default layout, reading the docking XML from a Content
        /// folder under the application base directory, with the file chosen by primary screen
        /// height.
        /// </summary>
        public List<SQLiteParameter> DefaultSystemParameters(string instanceName)
        {
            var path = (AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.RelativeSearchPath) + @"Content\";
            var pHeight = SystemParameters.PrimaryScreenHeight;
            string defaultDockFileName = "LayoutDocking720.xml";
            // Each later test overrides the earlier one, so the largest threshold not above the
            // height wins: height 1200 gives the 1080 file, 2160 gives the 2160 file, and anything
            // under 720 keeps the 720 file.
            if ((pHeight - 720) >= 0) { defaultDockFileName = "LayoutDocking720.xml"; }
            if ((pHeight - 1080) >= 0) { defaultDockFileName = "LayoutDocking1080.xml"; }
            if ((pHeight - 1440) >= 0) { defaultDockFileName = "LayoutDocking1440.xml"; }
            if ((pHeight - 2160) >= 0) { defaultDockFileName = "LayoutDocking2160.xml"; }
            string contentLayoutDocking = "";
            // A missing file is not an error; the row is then stored with an empty docking string.
            if (File.Exists(path + defaultDockFileName)) { contentLayoutDocking = File.ReadAllText(path + defaultDockFileName); }

            List<SQLiteParameter> parameterList = new List<SQLiteParameter>()
                    {
                        new SQLiteParameter("@Instance", instanceName),
                        new SQLiteParameter("@LayoutDesc", "Default"),
                        new SQLiteParameter("@LayoutDocking", contentLayoutDocking)
                    };

            return parameterList;
        }

        /// <summary>
        /// LayoutDesc is fixed to "Default" here too, so saved and default rows differ only in
        /// LayoutDocking.
        /// </summary>
        private List<SQLiteParameter> UserSystemParameters(LayoutSettingVariables layoutSettingVariables, string instanceName)
        {
            List<SQLiteParameter> parameterList = new List<SQLiteParameter>()
                    {
                        new SQLiteParameter("@Instance", instanceName),
                        new SQLiteParameter("@LayoutDesc", "Default"),
                        new SQLiteParameter("@LayoutDocking", layoutSettingVariables.LayoutDocking)
                    };

            return parameterList;
        }
    }
    /// <summary>
    /// Data carrier for one layout row; LayoutSettings reads and fills only Instance, LayoutDesc
    /// and LayoutDocking.
    /// </summary>
    public class LayoutSettingVariables
    {
        public string Instance { get; set; }
        public string LayoutDesc { get; set; }
        public string LayoutDocking { get; set; }

        /// <summary>
        /// These grid-view strings are not set or stored by LayoutSettings.
        /// </summary>
        public string EventsGridView { get; set; }
        public string LiveGridView { get; set; }
        public string MarketsGridView { get; set; }
        public string CurrentOrdersGridView { get; set; }
        public string ClearedOrdersGridView { get; set; }
        public string MarketEventsGridView { get; set; }
        public string ConditionsGridView { get; set; }
        public string SystemPerformanceGridView { get; set; }

    }

    /// <summary>
    /// Bindable row pairing a MarketTypeRC name with a check state; each setter raises a change
    /// notification only when the value differs from the current one.
    /// </summary>
    public class MarketTypeRCMarketsDataItem : Helpers.NotifyPropertyBase
    {
        private string marketTypeRCName;
        private bool isChecked = false;

        public string MarketTypeRC
        {
            get { return marketTypeRCName; }
            set
            {
                if (marketTypeRCName != value)
                {
                    marketTypeRCName = value;
                    OnPropertyChanged(Helpers.PropertyOf<MarketTypeRCMarketsDataItem>.Resolve(x => x.MarketTypeRC));
                }
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(Helpers.PropertyOf<MarketTypeRCMarketsDataItem>.Resolve(x => x.IsChecked)); } }
        }

        /// <summary>
        /// Writes the backing fields directly, so constructing an item raises no change
        /// notifications.
        /// </summary>
        public MarketTypeRCMarketsDataItem(string marketTypeRCName, bool ischecked) { this.marketTypeRCName = marketTypeRCName; this.isChecked = ischecked; }

    }



}
