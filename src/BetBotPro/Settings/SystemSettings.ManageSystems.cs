/*
 * Manages the list of systems held in SystemControlSettings and their rows in the SQLite table
 * tblSystemSettings, which are keyed by Instance and SystemIndex. Adding and deleting change both
 * the database and the in-memory list, then hand off to LoadCurrentControlSettings. That method
 * picks the current entry, moves the OnControlPropertyChanged subscription onto it and raises
 * change notifications. Each database method opens its own connection, runs the create-table
 * statement first so the table exists, and commits inside one transaction. Copying goes through a
 * temporary database file: the current system is exported to it, then imported back as a copy.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BetBotPro.Settings
{
    public partial class SystemSettings : NotifyPropertyBase
    {
        public void AddSystem()
        {
            DataTable dtLoadSystems = new DataTable();

            // The path is plain concatenation of baseDir and fileName, so baseDir must already end
            // with a directory separator.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + this.baseDir + this.fileName + ";Version=3;"))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    // One command object runs the create, insert and select in turn by swapping
                    // CommandText, so parameters added earlier are still attached to later
                    // statements.
                    using (SQLiteCommand command = new SQLiteCommand(this.sqlCreateTable, conn))
                    {
                        command.CommandType = CommandType.Text;
                        command.ExecuteNonQuery();

                        command.CommandText = this.sqlInsert;
                        command.Parameters.AddRange(this.DefaultSystemParameters().ToArray());
                        command.ExecuteNonQuery();

                        command.CommandText = this.sqlSelect;
                        command.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            dtLoadSystems.Load(reader);
                        }
                    }

                    transaction.Commit();
                }
            }

            // Unsubscribing first stops the replaced settings object from still firing
            // OnControlPropertyChanged; LoadCurrentControlSettings subscribes the new one.
            CurrentControlSettings.PropertyChanged -= OnControlPropertyChanged;            
            CurrentControlSettings = GetNewDefaultControlSettings();
            SystemControlSettings.Add(CurrentControlSettings);

            // The new entry was appended last, so Count - 1 selects it. For example, with three
            // systems already listed, index 3 is loaded.
            this.LoadCurrentControlSettings(systemControlSettings.Count - 1);
        }

        public void DeleteAllSystemsDB()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + this.baseDir + this.fileName + ";Version=3;"))
            {

                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {

                    using (SQLiteCommand command = new SQLiteCommand(this.sqlCreateTable, conn))
                    {
                        command.CommandType = CommandType.Text;
                        command.ExecuteNonQuery();

                        // Removes every row for this instance, whatever its SystemIndex.
                        command.CommandText = "DELETE FROM tblSystemSettings WHERE Instance = @Instance";
                        command.Parameters.Add(new SQLiteParameter("@Instance", this.instanceName));

                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }
        }

        public void DeleteSystemsDB(int systemIndex)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + this.baseDir + this.fileName + ";Version=3;"))
            {

                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand command = new SQLiteCommand(this.sqlCreateTable, conn))
                    {
                        command.CommandType = CommandType.Text;
                        command.ExecuteNonQuery();

                        // Matches the stored SystemIndex key, which is not the same as the entry's
                        // position in systemControlSettings.
                        command.CommandText = "DELETE FROM tblSystemSettings WHERE Instance = @Instance AND SystemIndex = @SystemIndex";

                        command.Parameters.Add(new SQLiteParameter("@Instance", this.instanceName));
                        command.Parameters.Add(new SQLiteParameter("@SystemIndex", systemIndex));

                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }
        }

        public void DeleteSystem()
        {
            CurrentControlSettings.PropertyChanged -= OnControlPropertyChanged;

            // The database key is read before the entry is removed from the list.
            int systemIndex = CurrentControlSettings.SystemIndex;

            int currentSystemIndex = this.systemControlSettings.IndexOf(CurrentControlSettings);
            // Selects the previous entry. Deleting at position 2 selects 1; deleting at 0 gives
            // -1, so the first remaining entry is chosen, or the list is reloaded from settings if
            // it is now empty.
            int selectedSystemIndex = currentSystemIndex - 1;

            systemControlSettings.RemoveAt(currentSystemIndex);

            DeleteSystemsDB(systemIndex);

            if (selectedSystemIndex > -1)
            {
                LoadCurrentControlSettings(selectedSystemIndex);
            }
            else if (systemControlSettings.Count > 0)
            {
                LoadCurrentControlSettings(0);
            }
            else
            {
                LoadSystemSettings();

                LoadCurrentControlSettings(0);
            }
        }

        public void ResetSystem()
        {
            CurrentControlSettings.StakingPlanReset(true);
        }

        public void CopySystem()
        {
            try
            {
                // Export to an temp output file in Data folder.
                string copySystemDB = Path.Combine(BetBotProVersion.AppDataPath, "copySystem.db");

                // Any leftover file from an earlier copy is removed before exporting into it.
                if (File.Exists(copySystemDB))
                    File.Delete(copySystemDB);

                this.ExportCurrentSystem(copySystemDB);

                // Import from an output file in Data folder.
                this.ImportSystem(copySystemDB, ImportSystemType.Copy);


                // Remove temp import file.
                File.Delete(copySystemDB);
            }
            catch (Exception ex)
            {
                // Failures in export, import or deleting the file are logged and not rethrown, so
                // the caller gets no signal that the copy failed.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
        }

        private void LoadCurrentControlSettings(int index)
        {
            // An index past the end falls back to the first entry, e.g. index 5 with three entries
            // loads entry 0; the list must not be empty and the index must not be negative.
            CurrentControlSettings = index < systemControlSettings.Count ? systemControlSettings[index] : systemControlSettings[0];
            CurrentControlSettings.LoadEventCheckedItems(CurrentControlSettings.EventTypeCheckedItemsText);
            // Callers must unsubscribe the previous current settings first, as AddSystem and
            // DeleteSystem do, or that object keeps its handler.
            CurrentControlSettings.PropertyChanged += OnControlPropertyChanged;
            // Sets the backing field directly instead of going through the SelectedSystem
            // property; the notifications below tell bindings about both changes.
            this.selectedSystem = CurrentControlSettings.SystemName;

            this.OnPropertyChanged(PropertyOf<SystemSettings>.Resolve(x => x.CurrentControlSettings));
            this.OnPropertyChanged(PropertyOf<SystemSettings>.Resolve(x => x.SelectedSystem));
        }

        private void LoadCurrentControlSettingsBySystemName(string systemName)
        {
            // The first entry with a matching name wins; if none matches, CurrentControlSettings
            // keeps its old value and is subscribed again without being unsubscribed here.
            foreach(ControlSettings controlSettings in systemControlSettings)
            {
                if(controlSettings.SystemName == systemName)
                {
                    CurrentControlSettings = controlSettings;
                    break;
                }
            }

            CurrentControlSettings.LoadEventCheckedItems(CurrentControlSettings.EventTypeCheckedItemsText);
            CurrentControlSettings.PropertyChanged += OnControlPropertyChanged;
            this.selectedSystem = CurrentControlSettings.SystemName;

            this.OnPropertyChanged(PropertyOf<SystemSettings>.Resolve(x => x.CurrentControlSettings));
            this.OnPropertyChanged(PropertyOf<SystemSettings>.Resolve(x => x.SelectedSystem));
        }
    }
}
