/*
 * Imports a saved system from another SQLite settings file and keeps derived settings in step with
 * edits; five small name-and-checkbox item classes sit alongside. ImportSystem reads the import
 * file's rows into a DataTable and maps the first row onto a fresh set of default parameters by
 * column name. It then inserts that set into this instance's settings database inside a
 * transaction and reloads all systems. Of the two PropertyChanged handlers, one re-notifies the
 * SystemControlSettings collection, and the other copies the two CycleSimLive entries into flat
 * properties and saves. Each data item pairs a name with a checked flag and raises PropertyChanged
 * only when a setter changes a value.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace BetBotPro.Settings
{
    public partial class SystemSettings : NotifyPropertyBase
    {
        /// <summary>
        /// Copies the first system in importFilename into this user's settings database.
        /// SystemIndex is replaced by GetNextSystemIndex(), Instance becomes this instance, and
        /// with Copy the notes gain a " - Copy" suffix. Settings are then reloaded and the
        /// last system is made current, even when nothing was imported.
        /// </summary>
        public void ImportSystem(string importFilename, ImportSystemType importSystemType)
        {
            // Filled while the import connection is open and used after it closes, so the source
            // file is released before this instance's database is written.
            DataTable dtImportSystem = new DataTable();
            using (SQLiteConnection Conn_Import = new SQLiteConnection("Data Source=" + importFilename + ";Version=3;"))
            {
                Conn_Import.Open();
                // One transaction covers the create step and the read, and the commit keeps any
                // table the create step added to the import file.
                using (SQLiteTransaction transaction = Conn_Import.BeginTransaction())
                {
                    using (SQLiteCommand COMD_Import = new SQLiteCommand(sqlCreateTable, Conn_Import))
                    {
                        // Create table if not exist
                        COMD_Import.CommandType = CommandType.Text;
                        COMD_Import.ExecuteNonQuery();

                        // Import the system         
                        COMD_Import.CommandText = sqlImportSystem;
                        // The same command object is reused with new text. DataTable.Load reads
                        // every row, and the reader is disposed before the commit.
                        using (var r = COMD_Import.ExecuteReader())
                        {
                            dtImportSystem.Load(r);
                        }
                    }
                    transaction.Commit();
                }
            }

            // Extract and convert data for this user control
            List<List<SQLiteParameter>> importedSystem = new List<List<SQLiteParameter>>();

            // With zero rows nothing is written, yet the reload at the end still runs.
            if (dtImportSystem.Rows.Count > 0)
            {
                // Use first row only as this table has no support for multiple rows
                foreach (DataRow row in dtImportSystem.Rows)
                {
                    // Pull in data
                    List<SQLiteParameter> par_List = new SystemSettings().DefaultSystemParameters();

                    // The parameters come from a new SystemSettings, so every field starts at its
                    // default. Parameter names map to columns by dropping "@", e.g. "@SystemNotes"
                    // to "SystemNotes".
                    foreach (SQLiteParameter par in par_List)
                    {
                        string s = par.ParameterName.Replace("@", "");
                        // Only parameters whose column exists in the file are changed, so a file
                        // with fewer columns leaves the missing fields at their defaults.
                        if (row.Table.Columns.Contains(s))
                        {
                            if (s == "SystemIndex")
                            {
                                par.Value = GetNextSystemIndex();   // set it to a different value
                            }
                            else if (s == "Instance")
                            {
                                par.Value = instanceName;
                            }
                            else if (s == "SystemNotes")
                            {
                                if (importSystemType == ImportSystemType.Copy)
                                {
                                    // DBNull.ToString() returns an empty string, so a null note
                                    // also takes this branch. The label uses the source row's
                                    // SystemIndex, not the new one: index 4 with empty notes gives
                                    // "System4 - Copy", and notes "Trend" give "Trend - Copy".
                                    if (String.IsNullOrEmpty(row["SystemNotes"].ToString()))
                                    {
                                        par.Value = String.Format("System{0} - Copy", row["SystemIndex"]);
                                    }
                                    else
                                    {
                                        par.Value = row["SystemNotes"].ToString() + " - Copy";
                                    }
                                }
                                else
                                {
                                    // Without Copy the notes are copied as text, so a null
                                    // note is stored as an empty string.
                                    par.Value = row[s].ToString();
                                }
                            }

                            // all remaining values
                            else if (row.IsNull(s))
                            {
                                // Checked before any conversion because the Convert numeric and
                                // Boolean methods throw InvalidCastException on DBNull. A null
                                // column is therefore stored as null rather than as the default.
                                par.Value = DBNull.Value;
                            }
                            else if (par.DbType == DbType.Boolean)
                            {
                                // Convert.ToBoolean accepts numeric values, with nonzero giving
                                // true, and the strings "True"/"False"; other text throws
                                // FormatException.
                                par.Value = Convert.ToBoolean(row[s]);
                            }
                            else if (par.DbType == DbType.Decimal)
                            {
                                par.Value = Convert.ToDecimal(row[s]);
                            }
                            else if (par.DbType == DbType.Double)
                            {
                                par.Value = Convert.ToDouble(row[s]);
                            }
                            else if (par.DbType == DbType.Int32)
                            {
                                // A stored integer outside the Int32 range throws
                                // OverflowException. The settings database has not been opened
                                // yet, so nothing is written and the exception leaves
                                // ImportSystem.
                                par.Value = Convert.ToInt32(row[s]);
                            }
                            else if (par.DbType == DbType.Int64)
                            {
                                par.Value = Convert.ToInt64(row[s]);
                            }
                            else if (par.DbType == DbType.String)
                            {
                                // Text columns use ToString, which formats a numeric value in the
                                // current culture.
                                par.Value = row[s].ToString();
                            }
                            else
                            {
                                // Any other DbType only logs an error and leaves the default value
                                // in place; the import carries on with the remaining parameters.
                                NLog.Log(LogLevel.Error, string.Format("ImportSystem() Parameter {0} Type {1} not found for tblSystemSettings", s, par.DbType), "Logs");
                            }
                        }
                    }

                    // add this system into a List<>
                    importedSystem.Add(par_List);

                    // exit out of loop, only ever want the first row.
                    break;
                }



                // Writes into this instance's settings database (baseDir plus fileName), which is
                // separate from the import file read above.
                using (SQLiteConnection Conn_Settings = new SQLiteConnection("Data Source=" + baseDir + fileName + ";Version=3;"))
                {
                    Conn_Settings.Open();
                    // One transaction covers the create step and the insert. If an exception is
                    // thrown before Commit, disposing the uncommitted transaction rolls the insert
                    // back.
                    using (SQLiteTransaction transaction = Conn_Settings.BeginTransaction())
                    {
                        using (SQLiteCommand COMD_Settings = new SQLiteCommand(sqlCreateTable, Conn_Settings))
                        {
                            // Create table if not exist
                            COMD_Settings.CommandType = CommandType.Text;
                            COMD_Settings.ExecuteNonQuery();

                            // insert 
                            if (importedSystem.Count > 0)
                            {
                                COMD_Settings.CommandText = new SystemSettings().sqlCreateTable;
                                COMD_Settings.ExecuteNonQuery();

                                // insert
                                foreach (List<SQLiteParameter> list in importedSystem)
                                {
                                    // The insert text comes from a fresh SystemSettings, and the
                                    // list's named parameters bind to it, one row per list.
                                    COMD_Settings.CommandText = new SystemSettings().sqlInsert;
                                    COMD_Settings.Parameters.AddRange(list.ToArray());
                                    COMD_Settings.ExecuteNonQuery();
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }
            }


            LoadSystemSettings();
            // Runs after the write so the reloaded list includes the new system; Count − 1 picks
            // the last loaded entry.
            LoadCurrentControlSettings(systemControlSettings.Count - 1);
        }

        /// <summary>
        /// Ignores which property changed: any edit to a control raises the SystemControlSettings
        /// notification.
        /// </summary>
        private void OnControlPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // this collection needs updating so the control gets updated when User has changed settings
            OnPropertyChanged(PropertyOf<SystemSettings>.Resolve(x => x.SystemControlSettings));
        }

        /// <summary>
        /// Mirrors the two CycleSimLiveSettings entries into flat properties: entry 0 into the
        /// CycleSimLive_Sim_* set and entry 1 into the CycleSimLive_Liv_* set, ten fields each. The
        /// collection needs at least two entries or the indexing throws. Any change re-copies all
        /// twenty values, e.g. editing Wins on entry 1 updates CycleSimLive_Liv_Wins along with all
        /// the unchanged fields.
        /// </summary>
        private void OnCycleSimLiveSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CurrentControlSettings.CycleSimLive_Sim_PL = CurrentControlSettings.CycleSimLiveSettings[0].PL;
            CurrentControlSettings.CycleSimLive_Sim_Balance1 = CurrentControlSettings.CycleSimLiveSettings[0].Balance1;
            CurrentControlSettings.CycleSimLive_Sim_Balance2 = CurrentControlSettings.CycleSimLiveSettings[0].Balance2;
            CurrentControlSettings.CycleSimLive_Sim_Wins = CurrentControlSettings.CycleSimLiveSettings[0].Wins;
            CurrentControlSettings.CycleSimLive_Sim_Losses = CurrentControlSettings.CycleSimLiveSettings[0].Losses;
            CurrentControlSettings.CycleSimLive_Sim_WinsConsec = CurrentControlSettings.CycleSimLiveSettings[0].WinsConsec;
            CurrentControlSettings.CycleSimLive_Sim_LossesConsec = CurrentControlSettings.CycleSimLiveSettings[0].LossesConsec;
            CurrentControlSettings.CycleSimLive_Sim_BetNo = CurrentControlSettings.CycleSimLiveSettings[0].BetNo;
            CurrentControlSettings.CycleSimLive_Sim_ToRecoverTotal = CurrentControlSettings.CycleSimLiveSettings[0].ToRecoverTotal;
            CurrentControlSettings.CycleSimLive_Sim_ToRecoverInCycle = CurrentControlSettings.CycleSimLiveSettings[0].ToRecoverInCycle;

            CurrentControlSettings.CycleSimLive_Liv_PL = CurrentControlSettings.CycleSimLiveSettings[1].PL;
            CurrentControlSettings.CycleSimLive_Liv_Balance1 = CurrentControlSettings.CycleSimLiveSettings[1].Balance1;
            CurrentControlSettings.CycleSimLive_Liv_Balance2 = CurrentControlSettings.CycleSimLiveSettings[1].Balance2;
            CurrentControlSettings.CycleSimLive_Liv_Wins = CurrentControlSettings.CycleSimLiveSettings[1].Wins;
            CurrentControlSettings.CycleSimLive_Liv_Losses = CurrentControlSettings.CycleSimLiveSettings[1].Losses;
            CurrentControlSettings.CycleSimLive_Liv_WinsConsec = CurrentControlSettings.CycleSimLiveSettings[1].WinsConsec;
            CurrentControlSettings.CycleSimLive_Liv_LossesConsec = CurrentControlSettings.CycleSimLiveSettings[1].LossesConsec;
            CurrentControlSettings.CycleSimLive_Liv_BetNo = CurrentControlSettings.CycleSimLiveSettings[1].BetNo;
            CurrentControlSettings.CycleSimLive_Liv_ToRecoverTotal = CurrentControlSettings.CycleSimLiveSettings[1].ToRecoverTotal;
            CurrentControlSettings.CycleSimLive_Liv_ToRecoverInCycle = CurrentControlSettings.CycleSimLiveSettings[1].ToRecoverInCycle;

            // Saved once, after every field is copied, so the stored settings hold the Sim and
            // Live sets together.
            Save();
        }
    }

    /// <summary>
    /// One selectable competition entry: a name and a checked flag, each with a setter that raises
    /// PropertyChanged only on a real change.
    /// </summary>
    public class CompetitionMarketsDataItem : NotifyPropertyBase
    {
        private string competitionName;
        public string Competition
        {
            get
            {
                return competitionName;
            }
            set
            {
                if (competitionName != value)
                {
                    competitionName = value;
                    OnPropertyChanged(PropertyOf<CompetitionMarketsDataItem>.Resolve(x => x.Competition));
                }
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(PropertyOf<CompetitionMarketsDataItem>.Resolve(x => x.IsChecked));
                }
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so constructing an item raises no PropertyChanged.
        /// </summary>
        public CompetitionMarketsDataItem(string competitionName, bool ischecked)
        {
            this.competitionName = competitionName;
            this.isChecked = ischecked;
        }
    }

    /// <summary>
    /// Selectable MarketTypeFB entry with the same change-only notification as the competition
    /// item.
    /// </summary>
    public class MarketTypeFBMarketsDataItem : NotifyPropertyBase
    {
        private string marketTypeFBName;
        public string MarketTypeFB
        {
            get
            {
                return marketTypeFBName;
            }
            set
            {
                if (marketTypeFBName != value)
                {
                    marketTypeFBName = value;
                    OnPropertyChanged(PropertyOf<MarketTypeFBMarketsDataItem>.Resolve(x => x.MarketTypeFB));
                }
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(PropertyOf<MarketTypeFBMarketsDataItem>.Resolve(x => x.IsChecked));
                }
            }
        }

        /// <summary>
        /// As with the other items, construction sets the fields without notification.
        /// </summary>
        public MarketTypeFBMarketsDataItem(string marketTypeFBName, bool ischecked)
        {
            this.marketTypeFBName = marketTypeFBName;
            this.isChecked = ischecked;
        }
    }

    /// <summary>
    /// Selectable race-name entry following the same pattern of a named value plus a checked flag.
    /// </summary>
    public class RaceNameMarketsDataItem : NotifyPropertyBase
    {
        private string raceNameName;
        public string RaceName
        {
            get
            {
                return raceNameName;
            }
            set
            {
                if (raceNameName != value)
                {
                    raceNameName = value;
                    OnPropertyChanged(PropertyOf<RaceNameMarketsDataItem>.Resolve(x => x.RaceName));
                }
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(PropertyOf<RaceNameMarketsDataItem>.Resolve(x => x.IsChecked));
                }
            }
        }

        public RaceNameMarketsDataItem(string raceNameName, bool ischecked)
        {
            this.raceNameName = raceNameName;
            this.isChecked = ischecked;
        }
    }

    /// <summary>
    /// Selectable race-number entry. The number is held as a string, so "10" and "010" are
    /// different values to the setter.
    /// </summary>
    public class RaceNumberMarketsDataItem : NotifyPropertyBase
    {
        private string raceNumberName;
        public string RaceNumber
        {
            get
            {
                return raceNumberName;
            }
            set
            {
                if (raceNumberName != value)
                {
                    raceNumberName = value;
                    OnPropertyChanged(PropertyOf<RaceNumberMarketsDataItem>.Resolve(x => x.RaceNumber));
                }
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(PropertyOf<RaceNumberMarketsDataItem>.Resolve(x => x.IsChecked));
                }
            }
        }

        public RaceNumberMarketsDataItem(string raceNumberName, bool ischecked)
        {
            this.raceNumberName = raceNumberName;
            this.isChecked = ischecked;
        }
    }

    /// <summary>
    /// Selectable race-venue entry following the same pattern.
    /// </summary>
    public class RaceVenueMarketsDataItem : NotifyPropertyBase
    {
        private string raceVenueName;
        public string RaceVenue
        {
            get
            {
                return raceVenueName;
            }
            set
            {
                if (raceVenueName != value)
                {
                    raceVenueName = value;
                    OnPropertyChanged(PropertyOf<RaceVenueMarketsDataItem>.Resolve(x => x.RaceVenue));
                }
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(PropertyOf<RaceVenueMarketsDataItem>.Resolve(x => x.IsChecked));
                }
            }
        }

        public RaceVenueMarketsDataItem(string raceVenueName, bool ischecked)
        {
            this.raceVenueName = raceVenueName;
            this.isChecked = ischecked;
        }
    }
}
