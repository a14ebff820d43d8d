/*
 * Keeps the market-selection settings of one named instance. These are a QuickMarketSettings
 * object holding a few flags and quick-select choices, a saved grid filter, and nine checkable
 * lists whose ticked names are summarised as comma-joined text. The two-argument constructor opens
 * a local SQLite file, makes sure a row exists for the instance (inserting defaults if not) and
 * copies that row into a fresh QuickMarketSettings through RestoreMarketSettings. Any later
 * property change on that object, other than its quick-select text, calls SaveSettings, which
 * replaces the row, reads it back and restores again, so QuickMarketSettings refers to a new
 * object after each save. The lists are filled from string lists on the UI dispatcher. Each row's
 * PropertyChanged handler keeps an "All" row and the matching checked-text property in step, and
 * every change of a checked text raises QuickMarketSettingsChangedEvent.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;


namespace BetBotPro.Settings
{
    /// <summary>
    /// Every setter in this class calls the inherited OnPropertyChanged only when the new value
    /// differs from the stored one, so assigning the same value again raises nothing.
    /// </summary>
    public class MarketSettings : NotifyPropertyBase
    {
        /// <summary>
        /// Raised with the current QuickMarketSettings at the end of each restore and whenever one
        /// of the nine checked-item texts changes; this object is the sender, and each raise checks
        /// for null listeners first.
        /// </summary>
        public event EventHandler<QuickMarketSettings> QuickMarketSettingsChangedEvent;
        /// <summary>
        /// Supplies the grid's current filter as text; SaveSettings calls it only when
        /// SaveMarketSelectionFilter is true, and while it is null an empty filter is stored
        /// instead.
        /// </summary>
        public Func<string> GetFilterAsStringDelegate;
        /// <summary>
        /// Applies a filter string to the grid; ApplySavedFilter invokes it without a null check,
        /// so it has to be assigned before that call.
        /// </summary>
        public Action<string> SetGridFilterAction { get; set; }

        #region Properties

        string instanceName { get; set; }

        /// <summary>
        /// Set while SaveSettings does its work; a nested call that finds it set does nothing,
        /// which keeps the restore at the end of a save from starting another save.
        /// </summary>
        bool preventSaveRentry;
        
        /// <summary>
        /// Passed to every QuickMarketSettings this class creates, both in the constructor and in
        /// each restore.
        /// </summary>
        Exchange exchange;

        QuickMarketSettings quickMarketSettings;
        /// <summary>
        /// Replaced by a new object on every restore; because the new reference always differs, the
        /// setter raises PropertyChanged so bound views move to the new instance. Code that keeps
        /// its own reference must read the property again after a save.
        /// </summary>
        public QuickMarketSettings QuickMarketSettings
        {
            get { return quickMarketSettings; }
            set
            {
                if (quickMarketSettings != value)
                {
                    quickMarketSettings = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.QuickMarketSettings));
                }
            }
        }
        #region Load/Save Settings

        /// <summary>
        /// Settings folder under the application data path; the trailing separator lets the
        /// connection string append fileName directly, giving a path that ends in db\Settings.db.
        /// </summary>
        string baseDir = Path.Combine(BetBotProVersion.AppDataPath, "db\\");
        string fileName = "Settings.db";

        /// <summary>
        /// Seven columns and no key or unique constraint, so the table would accept several rows
        /// for one Instance; RestoreMarketSettings then lets the last row read decide. Flags are
        /// stored in INTEGER columns and turned back into bool with Convert.ToBoolean.
        /// </summary>
        public string sqlCreateTable = "CREATE TABLE IF NOT EXISTS tblMarketSettings (" +
                                "Instance STRING NOT NULL," +
                                "AutoLoad INTEGER NOT NULL," +
                                "TodayOnly INTEGER NOT NULL," +
                                "InplayOnly INTEGER NOT NULL," +
                                "QuickSelectTypeCheckedItemsText STRING," +
                                "SaveMarketSelectionFilter INTEGER NOT NULL," +
                                "MarketSelectionFilter STRING NULL" +
                                ")";

        /// <summary>
        /// Reads the rows of one instance; both LoadQuickMarketSettings and SaveSettings load its
        /// result into a DataTable that is then handed to RestoreMarketSettings.
        /// </summary>
        string sqlSelect = "SELECT * FROM tblMarketSettings WHERE Instance = @Instance";
        /// <summary>
        /// Used by SaveSettings to drop the instance's row before the current values are inserted,
        /// so a save replaces the row rather than adding another.
        /// </summary>
        string sqlDelete = "DELETE FROM tblMarketSettings WHERE Instance = @Instance";
        /// <summary>
        /// Removes the sequence entry SQLite keeps under this table's name; SaveSettings runs it
        /// right after the delete, inside the same transaction.
        /// </summary>
        string sqlResetAutoIncrement = "DELETE FROM sqlite_sequence WHERE NAME = 'tblMarketSettings'";
        /// <summary>
        /// Parameters are matched by name, so the order in which callers add them does not matter;
        /// SaveSettings adds InplayOnly before TodayOnly and each still lands in its own column.
        /// </summary>
        public string sqlInsert = "INSERT INTO tblMarketSettings (" +
                           "Instance," +
                           "AutoLoad," +
                           "TodayOnly," +
                           "InplayOnly," +
                           "QuickSelectTypeCheckedItemsText," +
                           "SaveMarketSelectionFilter," +
                           "MarketSelectionFilter" +

                           ") VALUES (" +
                           "@Instance," +
                           "@AutoLoad," +
                           "@TodayOnly," +
                           "@InplayOnly," +
                           "@QuickSelectTypeCheckedItemsText," +
                           "@SaveMarketSelectionFilter," +
                           "@MarketSelectionFilter" +
                           ")";

        /// <summary>
        /// Leaves the instance name, exchange and QuickMarketSettings unset and touches no
        /// database; only the two-argument constructor loads stored settings.
        /// </summary>
        public MarketSettings()
        {

        }

        /// <summary>
        /// Both fields are assigned before LoadQuickMarketSettings runs because the query binds
        /// instanceName and every QuickMarketSettings built during the load takes exchange.
        /// </summary>
        public MarketSettings(string instance, Exchange ex)
        {
            this.exchange = ex;
            this.instanceName = instance;
            // Makes the property non-null from the start; the load that follows replaces this
            // object with one filled from the database.
            this.QuickMarketSettings = new QuickMarketSettings(exchange);
            LoadQuickMarketSettings();
        }

        private void LoadQuickMarketSettings()
        {
            // SQLite creates a missing database file when opening but not the folder it lives in,
            // so the folder is created first.
            if (!Directory.Exists(baseDir))
            {
                Directory.CreateDirectory(baseDir);
            }
            DataTable dt = new DataTable();
            // Version=3 selects the SQLite 3 file format; the connection exists only for this load
            // and is closed by the using block.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + baseDir + fileName + ";Version=3;"))
            {
                conn.Open();
                // Table creation, lookup and a possible default insert run in one transaction, so
                // a first run either commits the table together with its default row or, if
                // anything throws, commits nothing.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // IF NOT EXISTS makes this a no-op on every run after the first.
                        cmd.ExecuteNonQuery();

                        // Repeats until the select returns a row. On a first run the select finds
                        // nothing, the defaults are inserted, and the second pass reads them back,
                        // so dt ends up holding the row as stored rather than the raw parameter
                        // values.
                        while (dt.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            using (SQLiteDataReader sqReader = (SQLiteDataReader)cmd.ExecuteReader())
                            {
                                dt.Load(sqReader);
                            }

                            if (dt.Rows.Count == 0)
                            {
                                cmd.CommandText = sqlInsert;
                                // Binds the values from DefaultSystemParameters, which are what a
                                // brand-new instance starts with.
                                cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    // Reached only after dt holds a row; an exception before this line leaves the
                    // transaction uncommitted, and disposing it discards the changes.
                    transaction.Commit();
                }
            }
            // Runs after the connection is closed, so the restore and any listeners it reaches do
            // not keep the database open.
            RestoreMarketSettings(dt);
        }

        /// <summary>
        /// Builds a new list on each call. AutoLoad, InplayOnly and SaveMarketSelectionFilter start
        /// false, TodayOnly starts true, the quick-select text holds two comma-separated entries,
        /// and the saved filter is an empty string.
        /// </summary>
        public List<SQLiteParameter> DefaultSystemParameters()
        {
            List<SQLiteParameter> res = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Instance", instanceName),
                new SQLiteParameter("@AutoLoad", false),
                new SQLiteParameter("@TodayOnly", true),
                new SQLiteParameter("@InplayOnly", false),
                new SQLiteParameter("@QuickSelectTypeCheckedItemsText", "[Horse Racing] GB Win,[Horse Racing] IE Win"),
                new SQLiteParameter("@SaveMarketSelectionFilter", false),

                new SQLiteParameter("@MarketSelectionFilter", ""),
            };
            return res;
        }

        private void RestoreMarketSettings(DataTable dt)
        {
            // A fresh object every time, so nothing from an earlier restore carries over; the new
            // reference makes the setter raise PropertyChanged.
            this.QuickMarketSettings = new QuickMarketSettings(exchange);
            // Each row overwrites the values of the one before it, so with two rows for the
            // instance the later one wins; with no rows the new object keeps whatever its
            // constructor set.
            foreach (DataRow row in dt.Rows)
            {
                // INTEGER columns come back as numbers, and Convert.ToBoolean turns 0 into false
                // and any other value into true.
                this.QuickMarketSettings.AutoLoad = Convert.ToBoolean(row["AutoLoad"]);
                this.QuickMarketSettings.InplayOnly = Convert.ToBoolean(row["InplayOnly"]);
                this.QuickMarketSettings.TodayOnly = Convert.ToBoolean(row["TodayOnly"]);
                // The stored comma-joined text is handed to QuickMarketSettings, which uses it to
                // tick its quick-select items.
                this.QuickMarketSettings.LoadQuickSelectCheckedItems(row["QuickSelectTypeCheckedItemsText"].ToString());
                // The filter flag and text belong to this class rather than to
                // QuickMarketSettings; a stored empty filter gives an empty MarketSelectionFilter.
                this.SaveMarketSelectionFilter = Convert.ToBoolean(row["SaveMarketSelectionFilter"]);
                this.MarketSelectionFilter = row["MarketSelectionFilter"].ToString();
            }
            // Subscribed only after the values are copied in, so those assignments cannot reach
            // OnMarketSettingsPropertyChanged and start a save in the middle of a restore.
            QuickMarketSettings.PropertyChanged += OnMarketSettingsPropertyChanged;
            // Tells listeners that QuickMarketSettings now refers to a new object filled from the
            // database.
            if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
        }

        private void OnMarketSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any change of the quick settings other than the quick-select text saves at once.
            // Because the save ends with a restore, the object that raised this event is then
            // replaced by a new one carrying the saved values.
            if (e.PropertyName != "QuickSelectTypeCheckedItemsText") SaveSettings();

        }

        /// <summary>
        /// With shuttingdown true the closing restore is skipped, so no new QuickMarketSettings is
        /// built and no change event is raised while the application closes.
        /// </summary>
        public void SaveSettings(bool shuttingdown = false)
        {
            // Every exception is logged and swallowed, so callers get no sign that a save failed;
            // a transaction not yet committed is rolled back when it is disposed.
            try
            {
                if (!preventSaveRentry)
                {
                    // Set before any database work so that the restore at the end, and anything it
                    // triggers, cannot re-enter this method.
                    preventSaveRentry = true;
                    DataTable dt = new DataTable();
                    // Opens its own connection per save, pointing at the same file the load used.
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + baseDir + fileName + ";Version=3;"))
                    {
                        conn.Open();
                        using (SQLiteTransaction transaction = conn.BeginTransaction())
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                            {

                                cmd.CommandType = CommandType.Text;
                                // Recreating the table if needed lets a save succeed even when the
                                // file was removed after loading.
                                cmd.ExecuteNonQuery();

                                // Delete, sequence reset, insert and read-back share one command
                                // and one transaction, so the row is replaced as a single
                                // committed change.
                                cmd.CommandText = sqlDelete;
                                cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = sqlResetAutoIncrement;
                                cmd.ExecuteNonQuery();

                                // The values written come from the live QuickMarketSettings
                                // together with this object's own filter flag.
                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.Add(new SQLiteParameter("@Instance", this.instanceName));
                                cmd.Parameters.Add(new SQLiteParameter("@AutoLoad", this.QuickMarketSettings.AutoLoad));
                                cmd.Parameters.Add(new SQLiteParameter("@InplayOnly", this.QuickMarketSettings.InplayOnly));
                                cmd.Parameters.Add(new SQLiteParameter("@TodayOnly", this.QuickMarketSettings.TodayOnly));
                                cmd.Parameters.Add(new SQLiteParameter("@QuickSelectTypeCheckedItemsText", this.QuickMarketSettings.QuickSelectTypeCheckedItemsText));
                                cmd.Parameters.Add(new SQLiteParameter("@SaveMarketSelectionFilter", SaveMarketSelectionFilter));

                                // The filter is fetched from the grid only when saving it is
                                // enabled and a provider is set; the fetched text also becomes
                                // MarketSelectionFilter. Otherwise an empty string is stored, so
                                // turning the flag off clears the saved filter on the next save.
                                if (SaveMarketSelectionFilter && GetFilterAsStringDelegate != null)
                                {
                                    MarketSelectionFilter = GetFilterAsStringDelegate();
                                    cmd.Parameters.Add(new SQLiteParameter("@MarketSelectionFilter", MarketSelectionFilter));
                                }
                                else
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@MarketSelectionFilter", ""));
                                }

                                // Writes the new row for this instance.
                                cmd.ExecuteNonQuery();

                                // Reads the row just written back into dt; the default insert
                                // inside the loop runs only if that read finds nothing.
                                while (dt.Rows.Count == 0)
                                {
                                    cmd.CommandText = sqlSelect;
                                    cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                    using (SQLiteDataReader sqReader = (SQLiteDataReader)cmd.ExecuteReader())
                                    {
                                        dt.Load(sqReader);
                                    }

                                    if (dt.Rows.Count == 0)
                                    {
                                        cmd.CommandText = sqlInsert;
                                        cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                            // Only after this commit does the new row become the stored settings.
                            transaction.Commit();
                        }
                    }
                    // Rebuilds QuickMarketSettings from what was stored while preventSaveRentry is
                    // still true, so property changes during this restore cannot start a second
                    // save.
                    if (!shuttingdown) RestoreMarketSettings(dt);
                }
            }
            catch (Exception ex)
            {
                // The exception is written through the project's NLog helper at error level.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
            finally
            {
                // Cleared in finally so that an exception during a save does not leave saving
                // blocked for good.
                this.preventSaveRentry = false;
            }
        }

        /// <summary>
        /// Reset filters
        /// </summary>
        public void ResetFilters()
        {
            // Each line reads QuickMarketSettings afresh; if an assignment leads to a save, the
            // lines after it act on the replacement object, which already carries the values saved
            // so far.
            QuickMarketSettings.AutoLoad = false;
            QuickMarketSettings.InplayOnly = false;
            QuickMarketSettings.TodayOnly = false;
            // The quick-select ticks are reset through QuickMarketSettings itself.
            QuickMarketSettings.ResetQuickSelectCheckedItems();
            // The list resets below iterate their collections directly, so each of these lists
            // must already have been created by its Load...Items method. Each reset rewrites its
            // checked text and so raises QuickMarketSettingsChangedEvent when that text changes.
            ResetEventTypeMarketsCheckedItems();
            ResetCountryCodeMarketsCheckedItems();
            ResetEventNameMarketsCheckedItems();
            ResetMarketTypeRCMarketsCheckedItems();
            ResetRaceVenueMarketsCheckedItems();
            ResetRaceNameMarketsCheckedItems();
            ResetRaceNumberMarketsCheckedItems();
            ResetMarketTypeFBMarketsCheckedItems();
        }
        #endregion
        #endregion

        //Event Type
        #region EventTypeMarkets
        SmartCollection<EventTypeMarketsDataItem> eventTypeMarketsItems;
        /// <summary>
        /// Bound list of event-type rows. LoadEventTypeMarketsItems creates it through the backing
        /// field, which raises no PropertyChanged, and fills it later on the dispatcher.
        /// </summary>
        public SmartCollection<EventTypeMarketsDataItem> EventTypeMarketsItems
        {
            get { return eventTypeMarketsItems; }
            set
            {
                if (eventTypeMarketsItems != value)
                {
                    eventTypeMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.EventTypeMarketsItems));
                }
            }
        }

        string eventTypeMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined names of the ticked event-type rows, rebuilt by
        /// UpdateEventTypeMarketsCheckedText; LoadEventTypeMarketsItems reads it to pre-tick new
        /// rows. SaveSettings does not write it to the database.
        /// </summary>
        public string EventTypeMarketsCheckedItemsText
        {
            get { return eventTypeMarketsCheckedItemsText; }
            set
            {
                if (eventTypeMarketsCheckedItemsText != value)
                {
                    eventTypeMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.EventTypeMarketsCheckedItemsText));
                    // Every real change notifies QuickMarketSettingsChangedEvent listeners,
                    // passing QuickMarketSettings even though the changed text lives on this
                    // object.
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored comma list to rows that already exist; null or empty text leaves every
        /// row and the text as they are. Throws if the list has not been created yet.
        /// </summary>
        public void LoadEventTypeMarketsCheckedItems(string eventTypeMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(eventTypeMarketsCheckedItemsText))
            {
                // A plain split: "A,B" gives two names, and a row matches only by exact,
                // case-sensitive equality, so "a" does not tick a row named "A".
                string[] CycleKeyArray = eventTypeMarketsCheckedItemsText.Split(',');

                foreach (EventTypeMarketsDataItem item in EventTypeMarketsItems)
                {
                    // The handler is detached while IsChecked is set so it does not run once per
                    // row, which would rebuild the text each time and, for an "All" row, tick
                    // every other row; it is reattached straight after.
                    item.PropertyChanged -= OnEventTypeMarketsDataItemPropertyChanged;

                    // Calls string.Equals on each split part; a row absent from the list is
                    // unticked, not left alone.
                    bool foundMatch = CycleKeyArray.Any(item.EventTypeName.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnEventTypeMarketsDataItemPropertyChanged;
                }
                // One rebuild of the text after all rows are set, rather than one per row.
                UpdateEventTypeMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every row without firing the per-row handler, then rebuilds the text, which
        /// becomes empty. Throws if the list was never created.
        /// </summary>
        public void ResetEventTypeMarketsCheckedItems()
        {
            foreach (EventTypeMarketsDataItem item in EventTypeMarketsItems)
            {
                item.PropertyChanged -= OnEventTypeMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnEventTypeMarketsDataItemPropertyChanged;
            }
            UpdateEventTypeMarketsCheckedText();
        }

        /// <summary>
        /// Load eventTypeMarkets setting data grid.
        /// </summary>
        public void LoadEventTypeMarketsItems(List<string> eventTypeList)
        {
            List<EventTypeMarketsDataItem> items = new List<EventTypeMarketsDataItem>();
            // The current text pre-ticks the new rows. With the text null the ?? gives "", whose
            // split yields one empty entry that no kept name can equal, since blank names are
            // skipped.
            var eventTypeMarketsCheckedArray = (eventTypeMarketsCheckedItemsText ?? "").Split(',');
            foreach (string eventTypeName in eventTypeList)
            {
                // Null, empty and whitespace-only names are dropped, so an input of "A", " ", "B"
                // yields two rows.
                if (!string.IsNullOrWhiteSpace(eventTypeName))
                {
                    bool foundMatch = eventTypeMarketsCheckedArray.Any(eventTypeName.Equals);
                    EventTypeMarketsDataItem newItem = new EventTypeMarketsDataItem(eventTypeName, foundMatch);
                    items.Add(newItem);
                    // Subscribed after construction, so setting the initial tick in the
                    // constructor never reaches the handler.
                    newItem.PropertyChanged += OnEventTypeMarketsDataItemPropertyChanged;
                }
            }

            // On the first call the collection is created directly through the field; because the
            // AddRange below is queued, it is still empty when this method returns.
            if (EventTypeMarketsItems == null)
            {
                eventTypeMarketsItems = new SmartCollection<EventTypeMarketsDataItem>();
            }
            else
            {
                // BeginInvoke queues work for the UI thread and returns at once. Clear and
                // AddRange are queued at the same priority in that order, so the old rows are
                // removed before the new ones are added.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    EventTypeMarketsItems.Clear();
                }));
            }

            // The new rows appear only when the dispatcher runs this, so code reading
            // EventTypeMarketsItems right after this method returns may still see the old
            // contents.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                EventTypeMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked eventTypeMarkets items.
        /// </summary>
        public void UpdateEventTypeMarketsCheckedText()
        {
            if (EventTypeMarketsItems != null)
            {
                // Rebuilds from the rows in collection order: rows A (ticked), B, C (ticked) give
                // "A,C," and the trailing comma is then removed, leaving "A,C". No ticked rows
                // give "".
                int itemCount = EventTypeMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    EventTypeMarketsDataItem item = EventTypeMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.EventTypeName);
                }

                // The check keeps Remove from running on an empty builder, where a start index of
                // -1 would throw.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                // Set through the property, so listeners hear of it only when the text really
                // changed.
                EventTypeMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the EventTypeMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetEventTypeMarketsCheckAllItems(bool isChecked)
        {
            // Sets every row, the "All" row included, with the handler detached. It does not
            // rebuild the checked text, so callers other than the row handler must call
            // UpdateEventTypeMarketsCheckedText themselves.
            foreach (EventTypeMarketsDataItem item in EventTypeMarketsItems)
            {
                item.PropertyChanged -= OnEventTypeMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnEventTypeMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the EventTypeMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnEventTypeMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs for any property change on a row, because e.PropertyName is not checked.
            EventTypeMarketsDataItem item = (EventTypeMarketsDataItem)sender;

            // A row named exactly "All" acts as a master switch: ticking it ticks every row, and
            // its own name then appears in the text as well, as in "All,A,B".
            if (item.EventTypeName == "All")
            {
                SetEventTypeMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                // Copies the sender's tick onto the first row with the same name, with the handler
                // detached; usually that row is the sender itself, so nothing visible changes.
                foreach (EventTypeMarketsDataItem existingItem in EventTypeMarketsItems)
                {
                    if (existingItem.EventTypeName.Equals(item.EventTypeName))
                    {
                        existingItem.PropertyChanged -= OnEventTypeMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnEventTypeMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }

            // Rebuilt after either branch, so the text follows the tick that just changed.
            UpdateEventTypeMarketsCheckedText();
        }
        #endregion

        //Country Code
        #region CountryCodeMarkets
        SmartCollection<CountryCodeMarketsDataItem> countryCodeMarketsItems;
        /// <summary>
        /// Bound list of country-code rows, created through the backing field on the first
        /// LoadCountryCodeMarketsItems call.
        /// </summary>
        public SmartCollection<CountryCodeMarketsDataItem> CountryCodeMarketsItems
        {
            get { return countryCodeMarketsItems; }
            set
            {
                if (countryCodeMarketsItems != value)
                {
                    countryCodeMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.CountryCodeMarketsItems));
                }
            }
        }

        string countryCodeMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined codes of the ticked rows; a real change raises PropertyChanged and then
        /// QuickMarketSettingsChangedEvent.
        /// </summary>
        public string CountryCodeMarketsCheckedItemsText
        {
            get { return countryCodeMarketsCheckedItemsText; }
            set
            {
                if (countryCodeMarketsCheckedItemsText != value)
                {
                    countryCodeMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.CountryCodeMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Inside this method the parameter hides the property of the same name, so the split below
        /// works on the text passed in. Null or empty input changes nothing.
        /// </summary>
        public void LoadCountryCodeMarketsCheckedItems(string CountryCodeMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(CountryCodeMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = CountryCodeMarketsCheckedItemsText.Split(',');

                foreach (CountryCodeMarketsDataItem item in CountryCodeMarketsItems)
                {
                    item.PropertyChanged -= OnCountryCodeMarketsDataItemPropertyChanged;
                    // A row stays ticked only if its code is in the list: text "GB" against rows
                    // GB and IE leaves only GB ticked.
                    bool foundMatch = CycleKeyArray.Any(item.CountryCodeName.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnCountryCodeMarketsDataItemPropertyChanged;
                }
                // One text rebuild after the loop, while the handler was kept off every row.
                UpdateCountryCodeMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every country row and empties the text; throws if the list was never created.
        /// </summary>
        public void ResetCountryCodeMarketsCheckedItems()
        {
            foreach (CountryCodeMarketsDataItem item in CountryCodeMarketsItems)
            {
                item.PropertyChanged -= OnCountryCodeMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnCountryCodeMarketsDataItemPropertyChanged;
            }
            UpdateCountryCodeMarketsCheckedText();
        }

        /// <summary>
        /// Load CountryCodeMarkets setting data grid.
        /// </summary>
        public void LoadCountryCodeMarketsItems(List<string> CountryCodeList)
        {
            List<CountryCodeMarketsDataItem> items = new List<CountryCodeMarketsDataItem>();
            // Read through the property here, which returns the same text as the backing field.
            var CountryCodeMarketsCheckedArray = (CountryCodeMarketsCheckedItemsText ?? "").Split(',');
            foreach (string CountryCodeName1 in CountryCodeList)
            {
                // Unlike the other lists, missing codes are kept: null or empty becomes the label
                // "[empty]", and whitespace-only codes pass through unchanged, so the input "GB",
                // "" gives rows GB and [empty].
                string CountryCodeName = string.IsNullOrEmpty(CountryCodeName1) ? "[empty]" : CountryCodeName1;
                // A saved text such as "GB,[empty]" therefore ticks the placeholder row again on
                // reload.
                bool foundMatch = CountryCodeMarketsCheckedArray.Any(CountryCodeName.Equals);
                CountryCodeMarketsDataItem newItem = new CountryCodeMarketsDataItem(CountryCodeName, foundMatch);
                items.Add(newItem);
                // Attached after construction, so the initial tick does not reach the handler.
                newItem.PropertyChanged += OnCountryCodeMarketsDataItemPropertyChanged;
            }

            // First call: the collection is made empty and filled only when the queued AddRange
            // runs.
            if (CountryCodeMarketsItems == null)
            {
                countryCodeMarketsItems = new SmartCollection<CountryCodeMarketsDataItem>();
            }
            else
            {
                // Queued before the AddRange at the same priority, so the clear happens first.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CountryCodeMarketsItems.Clear();
                }));
            }

            // Runs later on the UI thread; until then the list shows its previous contents.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                CountryCodeMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked CountryCodeMarkets items.
        /// </summary>
        public void UpdateCountryCodeMarketsCheckedText()
        {
            if (CountryCodeMarketsItems != null)
            {
                // Rows GB (ticked), IE and [empty] (ticked) give "GB,[empty]" once the trailing
                // comma is removed.
                int itemCount = CountryCodeMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    CountryCodeMarketsDataItem item = CountryCodeMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.CountryCodeName);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                CountryCodeMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the CountryCodeMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetCountryCodeMarketsCheckAllItems(bool isChecked)
        {
            // Ticks or unticks every country row with the handler off; the text is not rebuilt
            // here.
            foreach (CountryCodeMarketsDataItem item in CountryCodeMarketsItems)
            {
                item.PropertyChanged -= OnCountryCodeMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnCountryCodeMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the CountryCodeMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnCountryCodeMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CountryCodeMarketsDataItem item = (CountryCodeMarketsDataItem)sender;

            // A country row labelled "All" ticks or unticks the whole list.
            if (item.CountryCodeName == "All")
            {
                SetCountryCodeMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                // Copies the sender's tick to the first row with the same code, with that row's
                // handler detached so the copy does not call back here.
                foreach (CountryCodeMarketsDataItem existingItem in CountryCodeMarketsItems)
                {
                    if (existingItem.CountryCodeName.Equals(item.CountryCodeName))
                    {
                        existingItem.PropertyChanged -= OnCountryCodeMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnCountryCodeMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // The rebuilt text raises QuickMarketSettingsChangedEvent if it differs from before.
            UpdateCountryCodeMarketsCheckedText();
        }
        #endregion

        //Event Name
        #region EventNameMarkets
        SmartCollection<EventNameMarketsDataItem> eventNameMarketsItems;
        /// <summary>
        /// Bound list of event-name rows, made through the backing field on the first
        /// LoadEventNameMarketsItems call and filled on the dispatcher.
        /// </summary>
        public SmartCollection<EventNameMarketsDataItem> EventNameMarketsItems
        {
            get { return eventNameMarketsItems; }
            set
            {
                if (eventNameMarketsItems != value)
                {
                    eventNameMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.EventNameMarketsItems));
                }
            }
        }

        string eventNameMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined names of the ticked event rows; each real change reaches
        /// QuickMarketSettingsChangedEvent listeners.
        /// </summary>
        public string EventNameMarketsCheckedItemsText
        {
            get { return eventNameMarketsCheckedItemsText; }
            set
            {
                if (eventNameMarketsCheckedItemsText != value)
                {
                    eventNameMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.EventNameMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored list of event names; null or empty text leaves the rows and the text
        /// untouched.
        /// </summary>
        public void LoadEventNameMarketsCheckedItems(string eventNameMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(eventNameMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = eventNameMarketsCheckedItemsText.Split(',');

                foreach (EventNameMarketsDataItem item in EventNameMarketsItems)
                {
                    // Handler detached so setting IsChecked on many rows does not rebuild the text
                    // once per row.
                    item.PropertyChanged -= OnEventNameMarketsDataItemPropertyChanged;

                    // Exact match per split part: "X,Y" ticks rows named X and Y and unticks every
                    // other row.
                    bool foundMatch = CycleKeyArray.Any(item.EventName.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnEventNameMarketsDataItemPropertyChanged;
                }
                UpdateEventNameMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every event-name row and empties the text; the list must already exist.
        /// </summary>
        public void ResetEventNameMarketsCheckedItems()
        {
            foreach (EventNameMarketsDataItem item in EventNameMarketsItems)
            {
                item.PropertyChanged -= OnEventNameMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnEventNameMarketsDataItemPropertyChanged;
            }
            UpdateEventNameMarketsCheckedText();
        }

        /// <summary>
        /// Load eventNameMarkets setting data grid.
        /// </summary>
        public void LoadEventNameMarketsItems(List<string> eventNameList)
        {
            List<EventNameMarketsDataItem> items = new List<EventNameMarketsDataItem>();
            // A null text splits as "" into one empty entry, so no row starts ticked on the first
            // load.
            var eventNameMarketsCheckedArray = (eventNameMarketsCheckedItemsText ?? "").Split(',');
            foreach (string eventName in eventNameList)
            {
                // Blank names are dropped, so they never become rows.
                if (!string.IsNullOrWhiteSpace(eventName))
                {
                    bool foundMatch = eventNameMarketsCheckedArray.Any(eventName.Equals);
                    EventNameMarketsDataItem newItem = new EventNameMarketsDataItem(eventName, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnEventNameMarketsDataItemPropertyChanged;
                }
            }

            // On the first call the field is set directly, which raises no PropertyChanged for
            // EventNameMarketsItems.
            if (EventNameMarketsItems == null)
            {
                eventNameMarketsItems = new SmartCollection<EventNameMarketsDataItem>();
            }
            else
            {
                // Clear and AddRange are queued in that order at the same priority, so the
                // replacement happens in one dispatcher pass.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    EventNameMarketsItems.Clear();
                }));
            }

            // The new rows only appear when the UI thread runs this action.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                EventNameMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked eventNameMarkets items.
        /// </summary>
        public void UpdateEventNameMarketsCheckedText()
        {
            if (EventNameMarketsItems != null)
            {
                // Builds "name," for each ticked row in order and trims the last comma; nothing
                // ticked gives "".
                int itemCount = EventNameMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    EventNameMarketsDataItem item = EventNameMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.EventName);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                EventNameMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the EventNameMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetEventNameMarketsCheckAllItems(bool isChecked)
        {
            // Sets all event-name rows, "All" included, without firing their handler and without
            // rebuilding the text.
            foreach (EventNameMarketsDataItem item in EventNameMarketsItems)
            {
                item.PropertyChanged -= OnEventNameMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnEventNameMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the EventNameMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnEventNameMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            EventNameMarketsDataItem item = (EventNameMarketsDataItem)sender;

            // An "All" row switches every event-name row to its own tick.
            if (item.EventName == "All")
            {
                SetEventNameMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                // Otherwise copies the tick to the first row with the same name, with that row's
                // handler off.
                foreach (EventNameMarketsDataItem existingItem in EventNameMarketsItems)
                {
                    if (existingItem.EventName.Equals(item.EventName))
                    {
                        existingItem.PropertyChanged -= OnEventNameMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnEventNameMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // The rebuilt text reaches listeners only if it changed.
            UpdateEventNameMarketsCheckedText();
        }
        #endregion

        //Market Type RC
        #region MarketTypeRCMarkets
        SmartCollection<MarketTypeRCMarketsDataItem> marketTypeRCMarketsItems;
        /// <summary>
        /// Bound list of market-type rows for this group, made on the first load through the
        /// backing field.
        /// </summary>
        public SmartCollection<MarketTypeRCMarketsDataItem> MarketTypeRCMarketsItems
        {
            get { return marketTypeRCMarketsItems; }
            set
            {
                if (marketTypeRCMarketsItems != value)
                {
                    marketTypeRCMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.MarketTypeRCMarketsItems));
                }
            }
        }

        string marketTypeRCMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined market types of the ticked rows; a real change raises PropertyChanged and
        /// QuickMarketSettingsChangedEvent.
        /// </summary>
        public string MarketTypeRCMarketsCheckedItemsText
        {
            get { return marketTypeRCMarketsCheckedItemsText; }
            set
            {
                if (marketTypeRCMarketsCheckedItemsText != value)
                {
                    marketTypeRCMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.MarketTypeRCMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored comma list; null or empty text changes nothing.
        /// </summary>
        public void LoadMarketTypeRCMarketsCheckedItems(string marketTypeRCMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(marketTypeRCMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = marketTypeRCMarketsCheckedItemsText.Split(',');

                foreach (MarketTypeRCMarketsDataItem item in MarketTypeRCMarketsItems)
                {
                    item.PropertyChanged -= OnMarketTypeRCMarketsDataItemPropertyChanged;

                    // Exact, case-sensitive match of the row's market type against each split
                    // part.
                    bool foundMatch = CycleKeyArray.Any(item.MarketTypeRC.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnMarketTypeRCMarketsDataItemPropertyChanged;
                }
                UpdateMarketTypeRCMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every row of this group and empties its text; throws if the list was never
        /// created.
        /// </summary>
        public void ResetMarketTypeRCMarketsCheckedItems()
        {
            foreach (MarketTypeRCMarketsDataItem item in MarketTypeRCMarketsItems)
            {
                item.PropertyChanged -= OnMarketTypeRCMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnMarketTypeRCMarketsDataItemPropertyChanged;
            }
            UpdateMarketTypeRCMarketsCheckedText();
        }
        /// <summary>
        /// Load marketTypeRCMarkets setting data grid.
        /// </summary>
        public void LoadMarketTypeRCMarketsItems(List<string> marketTypeRCList)
        {
            List<MarketTypeRCMarketsDataItem> items = new List<MarketTypeRCMarketsDataItem>();
            // Pre-ticks new rows from the current text; with the text null, no row starts ticked.
            var marketTypeRCMarketsCheckedArray = (marketTypeRCMarketsCheckedItemsText ?? "").Split(',');
            foreach (string marketTypeRC in marketTypeRCList)
            {
                // Null and whitespace-only market types are skipped.
                if (!string.IsNullOrWhiteSpace(marketTypeRC))
                {
                    bool foundMatch = marketTypeRCMarketsCheckedArray.Any(marketTypeRC.Equals);
                    MarketTypeRCMarketsDataItem newItem = new MarketTypeRCMarketsDataItem(marketTypeRC, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnMarketTypeRCMarketsDataItemPropertyChanged;
                }
            }

            // First call: empty collection created through the field, filled when the queued
            // AddRange runs.
            if (MarketTypeRCMarketsItems == null)
            {
                marketTypeRCMarketsItems = new SmartCollection<MarketTypeRCMarketsDataItem>();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MarketTypeRCMarketsItems.Clear();
                }));
            }

            // Queued after any Clear at the same priority, so old rows never mix with new ones.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                MarketTypeRCMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked marketTypeRCMarkets items.
        /// </summary>
        public void UpdateMarketTypeRCMarketsCheckedText()
        {
            if (MarketTypeRCMarketsItems != null)
            {
                // Rows W (ticked) and P (ticked) give "W,P"; the order follows the collection.
                int itemCount = MarketTypeRCMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    MarketTypeRCMarketsDataItem item = MarketTypeRCMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.MarketTypeRC);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                MarketTypeRCMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the MarketTypeRCMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetMarketTypeRCMarketsCheckAllItems(bool isChecked)
        {
            // Sets every row of this group with the handler off; the text is not rebuilt here.
            foreach (MarketTypeRCMarketsDataItem item in MarketTypeRCMarketsItems)
            {
                item.PropertyChanged -= OnMarketTypeRCMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnMarketTypeRCMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the MarketTypeRCMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnMarketTypeRCMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MarketTypeRCMarketsDataItem item = (MarketTypeRCMarketsDataItem)sender;

            // An "All" row here works as the master switch for the whole group.
            if (item.MarketTypeRC == "All")
            {
                SetMarketTypeRCMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                foreach (MarketTypeRCMarketsDataItem existingItem in MarketTypeRCMarketsItems)
                {
                    if (existingItem.MarketTypeRC.Equals(item.MarketTypeRC))
                    {
                        existingItem.PropertyChanged -= OnMarketTypeRCMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnMarketTypeRCMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // The text is rebuilt after each tick change.
            UpdateMarketTypeRCMarketsCheckedText();
        }
        #endregion

        //Race Venue
        #region RaceVenueMarkets
        SmartCollection<RaceVenueMarketsDataItem> raceVenueMarketsItems;
        /// <summary>
        /// Bound list of race-venue rows, created through the backing field on the first load.
        /// </summary>
        public SmartCollection<RaceVenueMarketsDataItem> RaceVenueMarketsItems
        {
            get { return raceVenueMarketsItems; }
            set
            {
                if (raceVenueMarketsItems != value)
                {
                    raceVenueMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.RaceVenueMarketsItems));
                }
            }
        }

        string raceVenueMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined venues of the ticked rows; a real change notifies
        /// QuickMarketSettingsChangedEvent listeners.
        /// </summary>
        public string RaceVenueMarketsCheckedItemsText
        {
            get { return raceVenueMarketsCheckedItemsText; }
            set
            {
                if (raceVenueMarketsCheckedItemsText != value)
                {
                    raceVenueMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.RaceVenueMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored venue list to existing rows; null or empty text changes nothing.
        /// </summary>
        public void LoadRaceVenueMarketsCheckedItems(string raceVenueMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(raceVenueMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = raceVenueMarketsCheckedItemsText.Split(',');

                foreach (RaceVenueMarketsDataItem item in RaceVenueMarketsItems)
                {
                    item.PropertyChanged -= OnRaceVenueMarketsDataItemPropertyChanged;

                    // A venue is ticked only when it equals one split part exactly; surrounding
                    // spaces in the text would stop a match.
                    bool foundMatch = CycleKeyArray.Any(item.RaceVenue.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnRaceVenueMarketsDataItemPropertyChanged;
                }
                UpdateRaceVenueMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every venue row and empties the text; the list must already exist.
        /// </summary>
        public void ResetRaceVenueMarketsCheckedItems()
        {
            foreach (RaceVenueMarketsDataItem item in RaceVenueMarketsItems)
            {
                item.PropertyChanged -= OnRaceVenueMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnRaceVenueMarketsDataItemPropertyChanged;
            }
            UpdateRaceVenueMarketsCheckedText();
        }
        /// <summary>
        /// Load raceVenueMarkets setting data grid.
        /// </summary>
        public void LoadRaceVenueMarketsItems(List<string> raceVenueList)
        {
            List<RaceVenueMarketsDataItem> items = new List<RaceVenueMarketsDataItem>();
            // The current text decides which new venue rows start ticked.
            var raceVenueMarketsCheckedArray = (raceVenueMarketsCheckedItemsText ?? "").Split(',');
            foreach (string raceVenue in raceVenueList)
            {
                // Blank venues are skipped, so they never become rows.
                if (!string.IsNullOrWhiteSpace(raceVenue))
                {
                    bool foundMatch = raceVenueMarketsCheckedArray.Any(raceVenue.Equals);
                    RaceVenueMarketsDataItem newItem = new RaceVenueMarketsDataItem(raceVenue, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnRaceVenueMarketsDataItemPropertyChanged;
                }
            }

            if (RaceVenueMarketsItems == null)
            {
                raceVenueMarketsItems = new SmartCollection<RaceVenueMarketsDataItem>();
            }
            else
            {
                // Clear is queued first, so the AddRange after it replaces the rows instead of
                // appending to them.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    RaceVenueMarketsItems.Clear();
                }));
            }

            // Rows appear only after the dispatcher runs this action.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                RaceVenueMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked raceVenueMarkets items.
        /// </summary>
        public void UpdateRaceVenueMarketsCheckedText()
        {
            if (RaceVenueMarketsItems != null)
            {
                // Rows V1 (ticked), V2 and V3 (ticked) give "V1,V3".
                int itemCount = RaceVenueMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    RaceVenueMarketsDataItem item = RaceVenueMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.RaceVenue);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                RaceVenueMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the RaceVenueMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetRaceVenueMarketsCheckAllItems(bool isChecked)
        {
            // Sets every venue row with its handler detached, so no per-row text rebuild happens.
            foreach (RaceVenueMarketsDataItem item in RaceVenueMarketsItems)
            {
                item.PropertyChanged -= OnRaceVenueMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnRaceVenueMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the RaceVenueMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnRaceVenueMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaceVenueMarketsDataItem item = (RaceVenueMarketsDataItem)sender;

            // A venue row named "All" ticks or unticks every venue row.
            if (item.RaceVenue == "All")
            {
                SetRaceVenueMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                foreach (RaceVenueMarketsDataItem existingItem in RaceVenueMarketsItems)
                {
                    if (existingItem.RaceVenue.Equals(item.RaceVenue))
                    {
                        existingItem.PropertyChanged -= OnRaceVenueMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnRaceVenueMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // Rebuilt after either branch so the text always matches the ticks.
            UpdateRaceVenueMarketsCheckedText();
        }
        #endregion

        //Race Name
        #region RaceNameMarkets
        SmartCollection<RaceNameMarketsDataItem> raceNameMarketsItems;
        /// <summary>
        /// Bound list of race-name rows, created through the backing field on the first load.
        /// </summary>
        public SmartCollection<RaceNameMarketsDataItem> RaceNameMarketsItems
        {
            get { return raceNameMarketsItems; }
            set
            {
                if (raceNameMarketsItems != value)
                {
                    raceNameMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.RaceNameMarketsItems));
                }
            }
        }

        string raceNameMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined race names of the ticked rows; each real change raises PropertyChanged and
        /// QuickMarketSettingsChangedEvent.
        /// </summary>
        public string RaceNameMarketsCheckedItemsText
        {
            get { return raceNameMarketsCheckedItemsText; }
            set
            {
                if (raceNameMarketsCheckedItemsText != value)
                {
                    raceNameMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.RaceNameMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored list of race names; null or empty text leaves everything as it is.
        /// </summary>
        public void LoadRaceNameMarketsCheckedItems(string raceNameMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(raceNameMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = raceNameMarketsCheckedItemsText.Split(',');

                foreach (RaceNameMarketsDataItem item in RaceNameMarketsItems)
                {
                    item.PropertyChanged -= OnRaceNameMarketsDataItemPropertyChanged;

                    // Exact string match against each part of the split.
                    bool foundMatch = CycleKeyArray.Any(item.RaceName.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnRaceNameMarketsDataItemPropertyChanged;
                }
                UpdateRaceNameMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every race-name row and empties the text; throws if the list was never created.
        /// </summary>
        public void ResetRaceNameMarketsCheckedItems()
        {
            foreach (RaceNameMarketsDataItem item in RaceNameMarketsItems)
            {
                item.PropertyChanged -= OnRaceNameMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnRaceNameMarketsDataItemPropertyChanged;
            }
            UpdateRaceNameMarketsCheckedText();
        }
        /// <summary>
        /// Load raceNameMarkets setting data grid.
        /// </summary>
        public void LoadRaceNameMarketsItems(List<string> raceNameList)
        {
            List<RaceNameMarketsDataItem> items = new List<RaceNameMarketsDataItem>();
            // With the text null no new row starts ticked.
            var raceNameMarketsCheckedArray = (raceNameMarketsCheckedItemsText ?? "").Split(',');
            foreach (string raceName in raceNameList)
            {
                // Blank race names are skipped.
                if (!string.IsNullOrWhiteSpace(raceName))
                {
                    bool foundMatch = raceNameMarketsCheckedArray.Any(raceName.Equals);
                    RaceNameMarketsDataItem newItem = new RaceNameMarketsDataItem(raceName, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnRaceNameMarketsDataItemPropertyChanged;
                }
            }

            if (RaceNameMarketsItems == null)
            {
                raceNameMarketsItems = new SmartCollection<RaceNameMarketsDataItem>();
            }
            else
            {
                // Clear runs on the dispatcher before the queued AddRange.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    RaceNameMarketsItems.Clear();
                }));
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                RaceNameMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked raceNameMarkets items.
        /// </summary>
        public void UpdateRaceNameMarketsCheckedText()
        {
            if (RaceNameMarketsItems != null)
            {
                // Builds "name," per ticked row and trims the final comma; nothing ticked gives
                // "".
                int itemCount = RaceNameMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    RaceNameMarketsDataItem item = RaceNameMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.RaceName);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                RaceNameMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the RaceNameMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetRaceNameMarketsCheckAllItems(bool isChecked)
        {
            // Sets all race-name rows, "All" included, without firing their handler.
            foreach (RaceNameMarketsDataItem item in RaceNameMarketsItems)
            {
                item.PropertyChanged -= OnRaceNameMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnRaceNameMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the RaceNameMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnRaceNameMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaceNameMarketsDataItem item = (RaceNameMarketsDataItem)sender;

            // An "All" row ticks or unticks every race-name row.
            if (item.RaceName == "All")
            {
                SetRaceNameMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                foreach (RaceNameMarketsDataItem existingItem in RaceNameMarketsItems)
                {
                    if (existingItem.RaceName.Equals(item.RaceName))
                    {
                        existingItem.PropertyChanged -= OnRaceNameMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnRaceNameMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // Text rebuilt after the change; listeners hear of it only if it differs.
            UpdateRaceNameMarketsCheckedText();
        }
        #endregion

        //Race Number
        #region RaceNumberMarkets
        SmartCollection<RaceNumberMarketsDataItem> raceNumberMarketsItems;
        /// <summary>
        /// Bound list of race-number rows; the numbers are kept as strings.
        /// </summary>
        public SmartCollection<RaceNumberMarketsDataItem> RaceNumberMarketsItems
        {
            get { return raceNumberMarketsItems; }
            set
            {
                if (raceNumberMarketsItems != value)
                {
                    raceNumberMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.RaceNumberMarketsItems));
                }
            }
        }

        string raceNumberMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined race numbers of the ticked rows, raising QuickMarketSettingsChangedEvent on
        /// each real change.
        /// </summary>
        public string RaceNumberMarketsCheckedItemsText
        {
            get { return raceNumberMarketsCheckedItemsText; }
            set
            {
                if (raceNumberMarketsCheckedItemsText != value)
                {
                    raceNumberMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.RaceNumberMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored list of race numbers; null or empty text changes nothing.
        /// </summary>
        public void LoadRaceNumberMarketsCheckedItems(string raceNumberMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(raceNumberMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = raceNumberMarketsCheckedItemsText.Split(',');

                foreach (RaceNumberMarketsDataItem item in RaceNumberMarketsItems)
                {
                    item.PropertyChanged -= OnRaceNumberMarketsDataItemPropertyChanged;

                    // Numbers are compared as text, so "1,10" ticks rows "1" and "10", while a row
                    // "01" stays unticked.
                    bool foundMatch = CycleKeyArray.Any(item.RaceNumber.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnRaceNumberMarketsDataItemPropertyChanged;
                }
                UpdateRaceNumberMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every race-number row and empties the text; the list must already exist.
        /// </summary>
        public void ResetRaceNumberMarketsCheckedItems()
        {
            foreach (RaceNumberMarketsDataItem item in RaceNumberMarketsItems)
            {
                item.PropertyChanged -= OnRaceNumberMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnRaceNumberMarketsDataItemPropertyChanged;
            }
            UpdateRaceNumberMarketsCheckedText();
        }
        /// <summary>
        /// Load raceNumberMarkets setting data grid.
        /// </summary>
        public void LoadRaceNumberMarketsItems(List<string> raceNumberList)
        {
            List<RaceNumberMarketsDataItem> items = new List<RaceNumberMarketsDataItem>();
            var raceNumberMarketsCheckedArray = (raceNumberMarketsCheckedItemsText ?? "").Split(',');
            foreach (string raceNumber in raceNumberList)
            {
                if (!string.IsNullOrWhiteSpace(raceNumber))
                {
                    // The current text decides which new rows start ticked; blank entries were
                    // skipped just above.
                    bool foundMatch = raceNumberMarketsCheckedArray.Any(raceNumber.Equals);
                    RaceNumberMarketsDataItem newItem = new RaceNumberMarketsDataItem(raceNumber, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnRaceNumberMarketsDataItemPropertyChanged;
                }
            }

            // First call: created through the field and filled only when the queued AddRange runs.
            if (RaceNumberMarketsItems == null)
            {
                raceNumberMarketsItems = new SmartCollection<RaceNumberMarketsDataItem>();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    RaceNumberMarketsItems.Clear();
                }));
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                RaceNumberMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked raceNumberMarkets items.
        /// </summary>
        public void UpdateRaceNumberMarketsCheckedText()
        {
            if (RaceNumberMarketsItems != null)
            {
                // Rows "1" (ticked), "2" and "3" (ticked) give "1,3".
                int itemCount = RaceNumberMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    RaceNumberMarketsDataItem item = RaceNumberMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.RaceNumber);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                RaceNumberMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the RaceNumberMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetRaceNumberMarketsCheckAllItems(bool isChecked)
        {
            // Sets every race-number row with the handler off; the text is not rebuilt here.
            foreach (RaceNumberMarketsDataItem item in RaceNumberMarketsItems)
            {
                item.PropertyChanged -= OnRaceNumberMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnRaceNumberMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the RaceNumberMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnRaceNumberMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaceNumberMarketsDataItem item = (RaceNumberMarketsDataItem)sender;

            // An "All" row ticks or unticks every race-number row.
            if (item.RaceNumber == "All")
            {
                SetRaceNumberMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                foreach (RaceNumberMarketsDataItem existingItem in RaceNumberMarketsItems)
                {
                    if (existingItem.RaceNumber.Equals(item.RaceNumber))
                    {
                        existingItem.PropertyChanged -= OnRaceNumberMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnRaceNumberMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // Rebuilt so the text follows the tick that just changed.
            UpdateRaceNumberMarketsCheckedText();
        }
        #endregion

        //Competition
        #region CompetitionMarkets
        SmartCollection<CompetitionMarketsDataItem> competitionMarketsItems;
        /// <summary>
        /// Bound list of competition rows, created through the backing field on the first load.
        /// </summary>
        public SmartCollection<CompetitionMarketsDataItem> CompetitionMarketsItems
        {
            get { return competitionMarketsItems; }
            set
            {
                if (competitionMarketsItems != value)
                {
                    competitionMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.CompetitionMarketsItems));
                }
            }
        }

        string competitionMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined competitions of the ticked rows; each real change reaches
        /// QuickMarketSettingsChangedEvent listeners.
        /// </summary>
        public string CompetitionMarketsCheckedItemsText
        {
            get { return competitionMarketsCheckedItemsText; }
            set
            {
                if (competitionMarketsCheckedItemsText != value)
                {
                    competitionMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.CompetitionMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored competition list; null or empty text leaves the rows and the text
        /// unchanged.
        /// </summary>
        public void LoadCompetitionMarketsCheckedItems(string competitionMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(competitionMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = competitionMarketsCheckedItemsText.Split(',');

                foreach (CompetitionMarketsDataItem item in CompetitionMarketsItems)
                {
                    item.PropertyChanged -= OnCompetitionMarketsDataItemPropertyChanged;

                    // Exact, case-sensitive match of each row's competition against the split
                    // parts.
                    bool foundMatch = CycleKeyArray.Any(item.Competition.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnCompetitionMarketsDataItemPropertyChanged;
                }
                UpdateCompetitionMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every competition row and empties the text; throws if the list was never
        /// created.
        /// </summary>
        public void ResetCompetitionMarketsCheckedItems()
        {
            foreach (CompetitionMarketsDataItem item in CompetitionMarketsItems)
            {
                item.PropertyChanged -= OnCompetitionMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnCompetitionMarketsDataItemPropertyChanged;
            }
            UpdateCompetitionMarketsCheckedText();
        }
        /// <summary>
        /// Load competitionMarkets setting data grid.
        /// </summary>
        public void LoadCompetitionMarketsItems(List<string> competitionList)
        {
            List<CompetitionMarketsDataItem> items = new List<CompetitionMarketsDataItem>();
            // With the text null no new competition row starts ticked.
            var competitionMarketsCheckedArray = (competitionMarketsCheckedItemsText ?? "").Split(',');
            foreach (string competition in competitionList)
            {
                if (!string.IsNullOrWhiteSpace(competition))
                {
                    bool foundMatch = competitionMarketsCheckedArray.Any(competition.Equals);
                    CompetitionMarketsDataItem newItem = new CompetitionMarketsDataItem(competition, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnCompetitionMarketsDataItemPropertyChanged;
                }
            }

            if (CompetitionMarketsItems == null)
            {
                competitionMarketsItems = new SmartCollection<CompetitionMarketsDataItem>();
            }
            else
            {
                // Clear is queued ahead of the AddRange at the same priority, so it runs first.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CompetitionMarketsItems.Clear();
                }));
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                CompetitionMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked competitionMarkets items.
        /// </summary>
        public void UpdateCompetitionMarketsCheckedText()
        {
            if (CompetitionMarketsItems != null)
            {
                // Rows C1 (ticked) and C2 give "C1"; the trailing comma is removed.
                int itemCount = CompetitionMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    CompetitionMarketsDataItem item = CompetitionMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.Competition);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                CompetitionMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the CompetitionMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetCompetitionMarketsCheckAllItems(bool isChecked)
        {
            // Sets every competition row with the handler detached and leaves the text to the
            // caller.
            foreach (CompetitionMarketsDataItem item in CompetitionMarketsItems)
            {
                item.PropertyChanged -= OnCompetitionMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnCompetitionMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the CompetitionMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnCompetitionMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CompetitionMarketsDataItem item = (CompetitionMarketsDataItem)sender;

            // An "All" row ticks or unticks every competition row.
            if (item.Competition == "All")
            {
                SetCompetitionMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                foreach (CompetitionMarketsDataItem existingItem in CompetitionMarketsItems)
                {
                    if (existingItem.Competition.Equals(item.Competition))
                    {
                        existingItem.PropertyChanged -= OnCompetitionMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnCompetitionMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // The text is rebuilt after either branch.
            UpdateCompetitionMarketsCheckedText();
        }
        #endregion

        //Market Type FB
        #region MarketTypeFBMarkets
        SmartCollection<MarketTypeFBMarketsDataItem> marketTypeFBMarketsItems;
        /// <summary>
        /// Bound list of market-type rows for this second group, created on the first load through
        /// the backing field.
        /// </summary>
        public SmartCollection<MarketTypeFBMarketsDataItem> MarketTypeFBMarketsItems
        {
            get { return marketTypeFBMarketsItems; }
            set
            {
                if (marketTypeFBMarketsItems != value)
                {
                    marketTypeFBMarketsItems = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.MarketTypeFBMarketsItems));
                }
            }
        }

        string marketTypeFBMarketsCheckedItemsText;
        /// <summary>
        /// Comma-joined market types of the ticked rows in this group; a real change raises
        /// QuickMarketSettingsChangedEvent.
        /// </summary>
        public string MarketTypeFBMarketsCheckedItemsText
        {
            get { return marketTypeFBMarketsCheckedItemsText; }
            set
            {
                if (marketTypeFBMarketsCheckedItemsText != value)
                {
                    marketTypeFBMarketsCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.MarketTypeFBMarketsCheckedItemsText));
                    if (QuickMarketSettingsChangedEvent != null) QuickMarketSettingsChangedEvent(this, this.QuickMarketSettings);
                }
            }
        }

        /// <summary>
        /// Applies a stored list; null or empty text changes nothing.
        /// </summary>
        public void LoadMarketTypeFBMarketsCheckedItems(string marketTypeFBMarketsCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(marketTypeFBMarketsCheckedItemsText))
            {
                string[] CycleKeyArray = marketTypeFBMarketsCheckedItemsText.Split(',');

                foreach (MarketTypeFBMarketsDataItem item in MarketTypeFBMarketsItems)
                {
                    item.PropertyChanged -= OnMarketTypeFBMarketsDataItemPropertyChanged;

                    bool foundMatch = CycleKeyArray.Any(item.MarketTypeFB.Equals);
                    item.IsChecked = foundMatch;
                    item.PropertyChanged += OnMarketTypeFBMarketsDataItemPropertyChanged;
                }
                UpdateMarketTypeFBMarketsCheckedText();
            }
        }

        /// <summary>
        /// Unticks every row of this group and empties its text; the list must already exist.
        /// </summary>
        public void ResetMarketTypeFBMarketsCheckedItems()
        {
            foreach (MarketTypeFBMarketsDataItem item in MarketTypeFBMarketsItems)
            {
                item.PropertyChanged -= OnMarketTypeFBMarketsDataItemPropertyChanged;
                item.IsChecked = false;
                item.PropertyChanged += OnMarketTypeFBMarketsDataItemPropertyChanged;
            }
            UpdateMarketTypeFBMarketsCheckedText();
        }
        /// <summary>
        /// Load marketTypeFBMarkets setting data grid.
        /// </summary>
        public void LoadMarketTypeFBMarketsItems(List<string> marketTypeFBList)
        {
            List<MarketTypeFBMarketsDataItem> items = new List<MarketTypeFBMarketsDataItem>();
            // With the text null no new row starts ticked; blank entries are skipped below.
            var marketTypeFBMarketsCheckedArray = (marketTypeFBMarketsCheckedItemsText ?? "").Split(',');
            foreach (string marketTypeFB in marketTypeFBList)
            {
                if (!string.IsNullOrWhiteSpace(marketTypeFB))
                {
                    bool foundMatch = marketTypeFBMarketsCheckedArray.Any(marketTypeFB.Equals);
                    MarketTypeFBMarketsDataItem newItem = new MarketTypeFBMarketsDataItem(marketTypeFB, foundMatch);
                    items.Add(newItem);
                    newItem.PropertyChanged += OnMarketTypeFBMarketsDataItemPropertyChanged;
                }
            }

            if (MarketTypeFBMarketsItems == null)
            {
                marketTypeFBMarketsItems = new SmartCollection<MarketTypeFBMarketsDataItem>();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MarketTypeFBMarketsItems.Clear();
                }));
            }

            // Rows show up only once the dispatcher runs this, after any queued Clear.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                MarketTypeFBMarketsItems.AddRange(items);
            }));
        }

        /// <summary>
        /// Update the displayed text showing checked marketTypeFBMarkets items.
        /// </summary>
        public void UpdateMarketTypeFBMarketsCheckedText()
        {
            if (MarketTypeFBMarketsItems != null)
            {
                // Rows M1 (ticked) and M2 (ticked) give "M1,M2".
                int itemCount = MarketTypeFBMarketsItems.Count;
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < itemCount; i++)
                {
                    MarketTypeFBMarketsDataItem item = MarketTypeFBMarketsItems[i];
                    if (item.IsChecked)
                        sb.AppendFormat("{0},", item.MarketTypeFB);
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                MarketTypeFBMarketsCheckedItemsText = sb.ToString();
            }
        }

        /// <summary>
        /// Set all selected state, for all items in the MarketTypeFBMarkets combo.
        /// </summary>
        /// <param name="isChecked">The value of the IsSelected property.</param>
        public void SetMarketTypeFBMarketsCheckAllItems(bool isChecked)
        {
            // Sets every row of this group with the handler off; the text is not rebuilt here.
            foreach (MarketTypeFBMarketsDataItem item in MarketTypeFBMarketsItems)
            {
                item.PropertyChanged -= OnMarketTypeFBMarketsDataItemPropertyChanged;
                item.IsChecked = isChecked;
                item.PropertyChanged += OnMarketTypeFBMarketsDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// PropertyChanged event handler for the MarketTypeFBMarketsDataItem objects in the collection.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        void OnMarketTypeFBMarketsDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MarketTypeFBMarketsDataItem item = (MarketTypeFBMarketsDataItem)sender;

            // An "All" row ticks or unticks every row of this group.
            if (item.MarketTypeFB == "All")
            {
                SetMarketTypeFBMarketsCheckAllItems(item.IsChecked);
            }
            else
            {
                foreach (MarketTypeFBMarketsDataItem existingItem in MarketTypeFBMarketsItems)
                {
                    if (existingItem.MarketTypeFB.Equals(item.MarketTypeFB))
                    {
                        existingItem.PropertyChanged -= OnMarketTypeFBMarketsDataItemPropertyChanged;
                        existingItem.IsChecked = item.IsChecked;
                        existingItem.PropertyChanged += OnMarketTypeFBMarketsDataItemPropertyChanged;
                        break;
                    }
                }
            }
            // Rebuilt so the text matches the ticks after the change.
            UpdateMarketTypeFBMarketsCheckedText();
        }
        #endregion



        /// <summary>
        /// Stored in every save and restored from the row; it decides whether SaveSettings fetches
        /// and writes the grid filter.
        /// </summary>
        bool saveMarketSelectionFilter = false;
        public bool SaveMarketSelectionFilter
        {
            get { return saveMarketSelectionFilter; }
            set
            {
                if (saveMarketSelectionFilter != value)
                {
                    saveMarketSelectionFilter = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.SaveMarketSelectionFilter));
                }
            }
        }

        string marketSelectionFilter;
        /// <summary>
        /// Restored from the database on each restore and refreshed from GetFilterAsStringDelegate
        /// during saves that have filter saving on.
        /// </summary>
        public string MarketSelectionFilter
        {
            get { return marketSelectionFilter; }
            set
            {
                if (marketSelectionFilter != value)
                {
                    marketSelectionFilter = value;
                    OnPropertyChanged(PropertyOf<MarketSettings>.Resolve(x => x.MarketSelectionFilter));
                }
            }
        }

        public void ApplySavedFilter()
        {
            // Passes the restored filter text to the grid as it is, including the empty string
            // stored by a save made with filter saving off.
            SetGridFilterAction(MarketSelectionFilter);
        }
    }
}
