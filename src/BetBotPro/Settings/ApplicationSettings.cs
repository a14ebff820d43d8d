/*
 * Stores one instance's application settings as a row of tblAppSettings in Settings.db and exposes
 * them as bindable properties. ReloadSavedSettings copies that row into the properties, first
 * inserting a default row from DefaultSystemParameters if the instance has none. SaveSettings
 * deletes the row and inserts one built from the current properties. The Update and Get methods
 * read or write single columns in the file and leave the properties alone. Apart from
 * MigrateSettings, each database method opens its own connection, creates the table if absent and
 * works in one transaction. MigrateSettings rebuilds the settings tables into a fresh file when
 * the stored version differs, keeping the old file as a backup.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.ViewModels;
using System.Collections.Generic;
using System;
using System.Data.SQLite;
using System.Reflection;
using System.Data;
using System.IO;
using System.Linq;

namespace BetBotPro.Settings
{
    /// <summary>
    /// Application settings for one instance, kept as one row per instance name in tblAppSettings
    /// of Settings.db under the app data db folder. Property setters only raise change
    /// notifications for binding; nothing reaches the database until SaveSettings or one of the
    /// Update methods runs.
    /// </summary>
    public class ApplicationSettings : NotifyPropertyBase
    {
        #region Declaration

        private Exchange exchange;

        /// <summary>
        /// Guards SaveSettings against a call that starts while another is writing.
        /// </summary>
        bool preventSaveRentry = false;

        /// <summary>
        /// Raised by the ShowExternalBets setter, after its property notification, and only when
        /// the new value differs from the one held. It passes no arguments, so a handler that needs
        /// the new value reads ShowExternalBets itself. A null event means nothing has subscribed,
        /// and RaiseShowExternalBetsAction checks for that before invoking.
        /// </summary>
        public event Action ShowExternalBetsAction; // Declare an action
        #endregion Declaration

        #region Properties

        /// <summary>
        /// Every query filters on this value, so each instance name reads and writes its own row.
        /// </summary>
        private string instanceName
        {
            // Private and assigned only in the constructor, so one object reads and writes the
            // same instance's row for its whole life. Two objects built with the same name share
            // that row, and whichever saves last decides what is stored.
            get; set;
        }

        /// <summary>
        /// The columns here must stay in step with sqlInsert, DefaultSystemParameters, SaveSettings
        /// and LoadApplicationSettings. An existing file only gets a new column through
        /// MigrateSettings, because IF NOT EXISTS leaves an existing table as it is. The four
        /// window columns and AutoImportCSVFileName are the only ones that accept NULL.
        /// </summary>
        string sqlCreateTable =
            @"CREATE TABLE IF NOT EXISTS tblAppSettings (
                        AppSettingsIndex INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                        Instance STRING NOT NULL,
                        AssemblyVersion STRING NOT NULL,
                        RefreshRateMS INTEGER NOT NULL,
                        MonitorTimeEnabled INTEGER NOT NULL,
                        MonitorTime INTEGER NOT NULL,
                        AutoLoadMarketsEnabled INTEGER NOT NULL,
                        AutoLoadMarketsTime INTEGER NOT NULL,
                        AutoLoadMarketsRetry INTEGER NOT NULL,
                        LocalTimeDisplay INTEGER NOT NULL,
                        ActionSystemSetting STRING NOT NULL,
                        ReloadMarketsWhenTargetProfit INTEGER NOT NULL,
                        ReloadMarketsWhenTargetLoss INTEGER NOT NULL,
                        StartAfterReload INTEGER NOT NULL,
                        ActionWhenTargetProfit STRING NOT NULL,
                        ActionWhenTargetLoss STRING NOT NULL,
                        ActionWhenTargetWinners STRING NOT NULL,
                        ActionWhenTargetLosers STRING NOT NULL,
                        ActionWhenLastEvent STRING NOT NULL,
                        ActionWhenLastEventTime INTEGER NOT NULL,
                        ShowDesktopAlerts INTEGER NOT NULL,
                        Theme INTEGER NOT NULL,
                        BetfairEndPoint STRING NOT NULL,
                        BetdaqEndPoint STRING NOT NULL,
                        StoreEncrytpedUsername INTEGER NOT NULL,
                        EncrytpedUsername STRING NOT NULL,
                        WindowHeight NUMERIC,
                        WindowWidth NUMERIC,
                        WindowLeft NUMERIC,
                        WindowTop NUMERIC,
                        WindowState STRING NOT NULL,
                        ShowExternalBets INTEGER NOT NULL,
                        ShowOnlyBetsSinceSessionStart INTEGER NOT NULL,
                        ExpireUnsettledBetsEnabled INTEGER NOT NULL,
                        ExpireUnsettledBetsTime INTEGER NOT NULL,
                        DisplayAllMarkets INTEGER NOT NULL,
                        DisplayAllCurrentOrders INTEGER NOT NULL,
                        DisplayAllResults INTEGER NOT NULL,
                        AutoScrollMarkets INTEGER NOT NULL,
                        WizardsGettingStarted INTEGER NOT NULL,
                        AutoImportCSVEnabled INTEGER NOT NULL,
                        AutoImportCSVTime INTEGER NOT NULL,
                        AutoImportCSVFileName STRING NULL,
                        UnsubcribeInplayMarkets INTEGER NOT NULL,
                        SkipBetLogicInplayMarkets INTEGER NOT NULL,
                        AustralianTax NUMERIC NOT NULL
                        )";

        /// <summary>
        /// Returns every column of all rows for the instance. Callers load the result into a
        /// DataTable and take Rows[0], relying on SaveSettings to keep one row per instance.
        /// Columns are then read by name, so their order in the table does not matter.
        /// </summary>
        string sqlSelect =
            @"SELECT * FROM tblAppSettings WHERE Instance = @Instance";

        /// <summary>
        /// Removes every row for the instance, not just one, so a second row for the same name is
        /// cleared by the next SaveSettings however it got there.
        /// </summary>
        string sqlDelete =
            @"DELETE FROM tblAppSettings WHERE Instance = @Instance";

        /// <summary>
        /// Clears the AUTOINCREMENT counter for this table only. It is used right after this
        /// instance's row is deleted.
        /// </summary>
        string sqlResetAutoIncrement =
            @"DELETE FROM sqlite_sequence WHERE NAME = 'tblAppSettings'";

        /// <summary>
        /// Changes one column of this instance's rows and nothing else; all other columns, and
        /// other instances' rows, stay as they are.
        /// </summary>
        string sqlUpdateBetfairEndPoint =
                    @"UPDATE tblAppSettings SET BetfairEndPoint = @BetfairEndPoint WHERE Instance = @Instance";

        /// <summary>
        /// Same shape as the Betfair update, applied to the BetdaqEndPoint column.
        /// </summary>
        string sqlUpdateBetdaqEndPoint =
                    @"UPDATE tblAppSettings SET BetdaqEndPoint = @BetdaqEndPoint WHERE Instance = @Instance";

        /// <summary>
        /// The flag and the text are always written together.
        /// </summary>
        string sqlUpdateEncrytpedUsername =
                    @"UPDATE tblAppSettings SET StoreEncrytpedUsername = @StoreEncrytpedUsername, EncrytpedUsername = @EncrytpedUsername  WHERE Instance = @Instance";

        /// <summary>
        /// Names every column except AppSettingsIndex, which SQLite fills from its AUTOINCREMENT
        /// counter. Values come from named parameters. A new column therefore needs a parameter in
        /// DefaultSystemParameters and in SaveSettings, and MigrateSettings picks it up through
        /// DefaultSystemParameters.
        /// </summary>
        string sqlInsert =
            @"INSERT INTO tblAppSettings (
                            Instance,
                            AssemblyVersion,
                            RefreshRateMS,
                            MonitorTimeEnabled,
                            MonitorTime,
                            AutoLoadMarketsEnabled,
                            AutoLoadMarketsTime,
                            AutoLoadMarketsRetry,
                            LocalTimeDisplay,
                            ActionSystemSetting,
                            ReloadMarketsWhenTargetProfit,
                            ReloadMarketsWhenTargetLoss,
                            StartAfterReload,
                            ActionWhenTargetProfit,
                            ActionWhenTargetLoss,
                            ActionWhenTargetWinners,
                            ActionWhenTargetLosers,
                            ActionWhenLastEvent,
                            ActionWhenLastEventTime,
                            ShowDesktopAlerts,
                            Theme,
                            BetfairEndPoint,
                            BetdaqEndPoint,
                            StoreEncrytpedUsername,
                            EncrytpedUsername,
                            WindowHeight,
                            WindowWidth,
                            WindowLeft,
                            WindowTop,
                            WindowState,
                            ShowExternalBets,
                            ShowOnlyBetsSinceSessionStart,
                            ExpireUnsettledBetsEnabled,
                            ExpireUnsettledBetsTime,
                            DisplayAllMarkets,
                            DisplayAllCurrentOrders,
                            DisplayAllResults,
                            AutoScrollMarkets,
                            WizardsGettingStarted,
                            AutoImportCSVEnabled,
                            AutoImportCSVTime,
                            AutoImportCSVFileName,
                            UnsubcribeInplayMarkets,
                            SkipBetLogicInplayMarkets,
                            AustralianTax
                           ) VALUES (
                            @Instance,
                            @AssemblyVersion,
                            @RefreshRateMS,
                            @MonitorTimeEnabled,
                            @MonitorTime,
                            @AutoLoadMarketsEnabled,
                            @AutoLoadMarketsTime,
                            @AutoLoadMarketsRetry,
                            @LocalTimeDisplay,
                            @ActionSystemSetting,
                            @ReloadMarketsWhenTargetProfit,
                            @ReloadMarketsWhenTargetLoss,
                            @StartAfterReload,
                            @ActionWhenTargetProfit,
                            @ActionWhenTargetLoss,
                            @ActionWhenTargetWinners,
                            @ActionWhenTargetLosers,
                            @ActionWhenLastEvent,
                            @ActionWhenLastEventTime,
                            @ShowDesktopAlerts,
                            @Theme,
                            @BetfairEndPoint,
                            @BetdaqEndPoint,
                            @StoreEncrytpedUsername,
                            @EncrytpedUsername,
                            @WindowHeight,
                            @WindowWidth,
                            @WindowLeft,
                            @WindowTop,
                            @WindowState,
                            @ShowExternalBets,
                            @ShowOnlyBetsSinceSessionStart,
                            @ExpireUnsettledBetsEnabled,
                            @ExpireUnsettledBetsTime,
                            @DisplayAllMarkets,
                            @DisplayAllCurrentOrders,
                            @DisplayAllResults,
                            @AutoScrollMarkets,
                            @WizardsGettingStarted,
                            @AutoImportCSVEnabled,
                            @AutoImportCSVTime,
                            @AutoImportCSVFileName,
                            @UnsubcribeInplayMarkets,
                            @SkipBetLogicInplayMarkets,
                            @AustralianTax
                            )";

        #endregion Properties

        #region Constructor
        /// <summary>
        /// The option lists are fixed here. The action settings are stored as the chosen text, so
        /// an item renamed here no longer matches rows saved with the old text. The defaults use
        /// "Off" and "Single System".
        /// </summary>
        public ApplicationSettings(string instance, Exchange ex = Exchange.BetfairStreaming)
        {
            // Fixes which row this object uses. The constructor reads nothing from the database,
            // so every bound setting keeps its type's default, null for text and 0 or false
            // otherwise, until ReloadSavedSettings runs.
            instanceName = instance;
            exchange = ex;

            //Load Theme List
            ThemeListItems = new List<string> { ViewModels.ThemeName.Light.ToString(),
                                                ViewModels.ThemeName.Dark.ToString()};

            // DefaultSystemParameters stores "Single System" as the starting choice.
            ActionSystemSettingItems = new List<string> { "Every System",
                                                          "Single System" };

            // DefaultSystemParameters stores "Off" for every action setting, so "Off" must stay in
            // each of these lists.
            ActionWhenTargetProfitItems = new List<string> { "Off",
                                                             "Stop Trading",
                                                             "Close Application",
                                                             "Shutdown PC"};

            // Each action setting gets its own list object with the same four texts, so replacing
            // one list through its setter leaves the others as they are.
            ActionWhenTargetLossItems = new List<string> { "Off",
                                                           "Stop Trading",
                                                           "Close Application",
                                                           "Shutdown PC"};

            // The winners, losers and last-event lists repeat the profit list's texts in the same
            // order, with "Off" first.
            ActionWhenTargetWinnersItems = new List<string> {"Off",
                                                             "Stop Trading",
                                                             "Close Application",
                                                             "Shutdown PC"};

            ActionWhenTargetLosersItems = new List<string> {"Off",
                                                             "Stop Trading",
                                                             "Close Application",
                                                             "Shutdown PC"};

            ActionWhenLastEventItems = new List<string> { "Off",
                                                          "Stop Trading",
                                                          "Close Application",
                                                          "Shutdown PC"};

        }
        #endregion Constructor

        #region Public Methods 
        /// <summary>
        /// The only public way to fill the properties from Settings.db. Each call reads the row
        /// again and reassigns every loaded property, so unsaved edits are replaced. A
        /// ShowExternalBets value that changes raises ShowExternalBetsAction during the call.
        /// </summary>
        public void ReloadSavedSettings()
        {
            LoadApplicationSettings();
        }
        #endregion Public Methods 

        #region Private Methods       
        /// <summary>
        /// Loads this instance's row into the properties, first inserting a default row if none
        /// exists. Each call opens and closes its own connection to Settings.db.
        /// </summary>
        private void LoadApplicationSettings()
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            // SQLite creates a missing database file but not a missing folder, so the folder is
            // made first.
            if (!Directory.Exists(folderPath))
            {
                // CreateDirectory also creates any missing parent folders, so a brand-new
                // AppDataPath works too.
                Directory.CreateDirectory(folderPath);
            }

            // Starts empty; the loop below keeps reading until it holds the instance's row.
            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            // folderPath ends in "db\", so plain concatenation yields the Settings.db path inside
            // that folder.
            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                // Opening creates Settings.db if the file is missing, and the CREATE statement
                // below then gives the empty file its table.
                conn.Open();

                // Table creation, the select and any default insert share one transaction. If
                // anything throws before Commit, disposing the transaction rolls back whatever
                // this call wrote.
                using (var transaction = conn.BeginTransaction())
                {
                    // One command is reused for every statement in this block. Only CommandText
                    // changes, and parameters added later stay in its collection.
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        // IF NOT EXISTS makes this a no-op on an existing table. It never adds
                        // columns to a table written by an older layout; only MigrateSettings
                        // rebuilds that.
                        cmd.ExecuteNonQuery();

                        // The first pass reads. If it finds nothing, defaults are inserted and the
                        // next pass reads them back. The insert and the re-read share the open
                        // transaction, so the new row is visible before the commit.
                        while (dtAppSettings.Rows.Count == 0)
                        {
                            // Set on every pass, because after an insert pass CommandText still
                            // holds sqlInsert.
                            cmd.CommandText = sqlSelect;
                            // The instance name is the only filter, so this returns the rows whose
                            // Instance column equals the constructor's argument.
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                // Load appends rows. The table is still empty whenever this runs,
                                // because the loop only repeats while it has no rows.
                                dtAppSettings.Load(reader);
                            }


                            // True only the first time an instance name is used, or after its row
                            // has been removed. Otherwise the loop ends after one read.
                            if (dtAppSettings.Rows.Count == 0)
                            {
                                //No Settings Data Found, Insert Defaults

                                cmd.CommandText = sqlInsert;
                                // The defaults carry this instanceName, so the inserted row
                                // matches the WHERE clause of the next select.
                                cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());

                                // Writes the default row inside the open transaction. An exception
                                // here leaves the method before another pass, and the uncommitted
                                // work is rolled back.
                                cmd.ExecuteNonQuery();

                            }
                        }
                    }
                    // The commit makes a newly inserted default row permanent, even though the
                    // caller only asked to read.
                    transaction.Commit();
                }
            }

            // SaveSettings deletes every row for the instance before inserting one, so after a
            // save there is a single row to take.
            DataRow newRow = dtAppSettings.Rows[0];

            // Every column is read by name, so a table that lacks one of these columns makes the
            // lookup throw. The version read here is kept, and SaveSettings writes it back
            // unchanged.
            AssemblyVersion = newRow["AssemblyVersion"].ToString();
            // SQLite returns INTEGER columns as Int64. Convert.ToInt32 narrows that and throws if
            // the value is outside the Int32 range.
            RefreshRateMS = Convert.ToInt32(newRow["RefreshRateMS"]);
            MonitorTime = Convert.ToInt32(newRow["MonitorTime"]);
            // SQLite has no boolean type, so flags are stored as 0 or 1. Convert.ToBoolean gives
            // true for any non-zero number, so a stored 2 also reads as true.
            MonitorTimeEnabled = Convert.ToBoolean(newRow["MonitorTimeEnabled"]);

            AutoLoadMarketsEnabled = Convert.ToBoolean(newRow["AutoLoadMarketsEnabled"]);
            // The stored ticks become a time of day. Example: 324,000,000,000 reads as 09:00:00.
            AutoLoadMarketsTime = TimeSpan.FromTicks(Convert.ToInt64(newRow["AutoLoadMarketsTime"]));
            AutoLoadMarketsRetry = Convert.ToBoolean(newRow["AutoLoadMarketsRetry"]);

            // Kept as the raw integer, default 0; nothing in this class maps the number to a
            // display mode.
            LocalTimeDisplay = Convert.ToInt32(newRow["LocalTimeDisplay"]);

            // The stored text is assigned as it is, default "Single System". It is not compared
            // with ActionSystemSettingItems, so any text in the row becomes the property value.
            ActionSystemSetting = newRow["ActionSystemSetting"].ToString();
            // The two reload flags and StartAfterReload all default to false.
            ReloadMarketsWhenTargetProfit = Convert.ToBoolean(newRow["ReloadMarketsWhenTargetProfit"]);
            ReloadMarketsWhenTargetLoss = Convert.ToBoolean(newRow["ReloadMarketsWhenTargetLoss"]);
            StartAfterReload = Convert.ToBoolean(newRow["StartAfterReload"]);
            // Each action text defaults to "Off". Like ActionSystemSetting, it is taken from the
            // row without being checked against its item list.
            ActionWhenTargetProfit = newRow["ActionWhenTargetProfit"].ToString();
            ActionWhenTargetLoss = newRow["ActionWhenTargetLoss"].ToString();
            ActionWhenTargetWinners = newRow["ActionWhenTargetWinners"].ToString();
            ActionWhenTargetLosers = newRow["ActionWhenTargetLosers"].ToString();
            ActionWhenLastEvent = newRow["ActionWhenLastEvent"].ToString();
            ActionWhenLastEventTime = Convert.ToInt32(newRow["ActionWhenLastEventTime"]);

            ShowDesktopAlerts = Convert.ToBoolean(newRow["ShowDesktopAlerts"]);

            //Show/Hide Filters
            DisplayAllMarkets = Convert.ToBoolean(newRow["DisplayAllMarkets"]);
            DisplayAllCurrentOrders = Convert.ToBoolean(newRow["DisplayAllCurrentOrders"]);
            DisplayAllResults = Convert.ToBoolean(newRow["DisplayAllResults"]);
            AutoScrollMarkets = Convert.ToBoolean(newRow["AutoScrollMarkets"]);
            // WizardsGettingStarted is the only flag whose default is true; every other flag in
            // the default row starts false.
            WizardsGettingStarted = Convert.ToBoolean(newRow["WizardsGettingStarted"]);

            AutoImportCSVEnabled = Convert.ToBoolean(newRow["AutoImportCSVEnabled"]);
            // Same tick encoding as AutoLoadMarketsTime, with the same 9-hour default of
            // 324,000,000,000 ticks.
            AutoImportCSVTime = TimeSpan.FromTicks(Convert.ToInt64(newRow["AutoImportCSVTime"]));

            // The column allows NULL. DBNull.ToString returns an empty string, so a NULL file name
            // loads as "".
            AutoImportCSVFileName = newRow["AutoImportCSVFileName"].ToString();
            // NULL means the size or position was NaN when saved. It is skipped, so the property
            // keeps its current value. While isDisposingWindow is false, the setters raise a
            // height below 750 and a width below 1000. Example: the default height of 700 loads as
            // 750.
            if (newRow["WindowHeight"] != DBNull.Value)
            {
                WindowHeight = Convert.ToDouble(newRow["WindowHeight"]);
            }

            if (newRow["WindowWidth"] != DBNull.Value)
            {
                // The default width of 1000 loads unchanged, because the width setter only raises
                // values below 1000.
                WindowWidth = Convert.ToDouble(newRow["WindowWidth"]);
            }

            if (newRow["WindowLeft"] != DBNull.Value)
            {
                // Left and top have no floor, so any stored number, negative ones included, is
                // assigned as read. Both default to 0.
                WindowLeft = Convert.ToDouble(newRow["WindowLeft"]);
            }

            if (newRow["WindowTop"] != DBNull.Value)
            {
                WindowTop = Convert.ToDouble(newRow["WindowTop"]);
            }

            // Default "Maximized". ToString on a row value does not return null, so the
            // WindowState setter accepts it and raises a change on every load, even when the text
            // is unchanged.
            WindowState = newRow["WindowState"].ToString();

            // The defaults store 0, so a new instance starts Dark. Setting CurrentThemeName also
            // updates both border colours.
            if (Convert.ToInt32(newRow["Theme"]) == 0)
            {
                CurrentThemeName = ThemeName.Dark.ToString();
            }
            else
            {
                // Any stored value other than 0, not only 1, lands here and loads as Light.
                CurrentThemeName = ThemeName.Light.ToString();
            }

            // Reads the file's current value, so a change written earlier by UpdateBetfairEndPoint
            // reaches the property here. The default is "Betfair.com".
            BetfairEndPoint = newRow["BetfairEndPoint"].ToString();
            // Likewise picks up a change written by UpdateBetdaqEndPoint; the default is
            // "Betdaq.com".
            BetdaqEndPoint = newRow["BetdaqEndPoint"].ToString();

            // The flag and the encrypted text are loaded as stored. Nothing here decrypts them.
            StoreEncrytpedUsername = Convert.ToBoolean(newRow["StoreEncrytpedUsername"]);
            EncrytpedUsername = newRow["EncrytpedUsername"].ToString();

            // Assigning a value that differs from the current one raises ShowExternalBetsAction,
            // so subscribers run in the middle of the load.
            ShowExternalBets = Convert.ToBoolean(newRow["ShowExternalBets"]);
            ShowOnlyBetsSinceSessionStart = Convert.ToBoolean(newRow["ShowOnlyBetsSinceSessionStart"]);

            ExpireUnsettledBetsEnabled = Convert.ToBoolean((newRow["ExpireUnsettledBetsEnabled"]));
            ExpireUnsettledBetsTime = Convert.ToInt32(newRow["ExpireUnsettledBetsTime"]);

            // Both in-play flags default to false.
            UnsubcribeInplayMarkets = Convert.ToBoolean((newRow["UnsubcribeInplayMarkets"]));
            SkipBetLogicInplayMarkets = Convert.ToBoolean((newRow["SkipBetLogicInplayMarkets"]));

            AustralianTax = Convert.ToDouble(newRow["AustralianTax"]);
        }

        /// <summary>
        /// Writes only BetfairEndPoint in this instance's row. With no row for the instance, the
        /// UPDATE changes nothing; unlike the Get methods, it does not insert defaults. The
        /// BetfairEndPoint property is not changed, so a later SaveSettings writes the property's
        /// value over this one.
        /// </summary>
        public void UpdateBetfairEndPoint(string endPoint)
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            // The folder is made here as well, so this method works even when it is called before
            // any load.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            // Opens a new connection for each call; the file is opened, updated and closed before
            // the method returns.
            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    // Creating the table first means that on a new file the UPDATE meets an empty
                    // table and changes nothing, instead of failing on a missing table.
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        cmd.ExecuteNonQuery();

                        // The same command switches from the CREATE text to the UPDATE text. The
                        // two parameters are added only for this statement.
                        cmd.CommandText = sqlUpdateBetfairEndPoint;
                        cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        cmd.Parameters.Add(new SQLiteParameter("@BetfairEndPoint", endPoint));
                        // endPoint is written exactly as passed, with no trimming or check of its
                        // form.
                        cmd.ExecuteNonQuery();
                    }

                    // Without this commit, disposing the transaction would roll the update back.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Writes only BetdaqEndPoint in this instance's row. With no row for the instance, nothing
        /// changes and no defaults are inserted. The BetdaqEndPoint property is left as it was, and
        /// a later SaveSettings writes it back over this value.
        /// </summary>
        public void UpdateBetdaqEndPoint(string endPoint)
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            // Same folder setup as the other database methods.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            // Connects to the same Settings.db that every other method in this class uses.
            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        // Makes sure tblAppSettings exists, so the UPDATE below never runs against
                        // a missing table.
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = sqlUpdateBetdaqEndPoint;
                        cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        cmd.Parameters.Add(new SQLiteParameter("@BetdaqEndPoint", endPoint));
                        // The @Instance filter limits the change to this instance's rows. The
                        // number of rows changed is not used.
                        cmd.ExecuteNonQuery();
                    }

                    // Makes the single-column change permanent.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the store flag and the encrypted text together in this instance's row. With no
        /// row for the instance, nothing changes. The StoreEncrytpedUsername and EncrytpedUsername
        /// properties are not updated, and a later SaveSettings writes them back over these
        /// columns.
        /// </summary>
        public void UpdateEncrytpedUsername(EncrytpedUsername encrytpedUsername)
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            // Opens its own connection, separate from any load or save on this object.
            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        cmd.ExecuteNonQuery();

                        cmd.CommandText = sqlUpdateEncrytpedUsername;
                        cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                        // The flag is a bool, which SQLite stores as 0 or 1; Convert.ToBoolean
                        // reads it back in GetEncrytpedUsernameSetting and in the load.
                        cmd.Parameters.Add(new SQLiteParameter("@StoreEncrytpedUsername", encrytpedUsername.StoreEncrytpedUsername));
                        // The text is taken from UsernameEncrytped on the argument and written as
                        // given. Nothing here encrypts or decrypts it.
                        cmd.Parameters.Add(new SQLiteParameter("@EncrytpedUsername", encrytpedUsername.UsernameEncrytped));
                        cmd.ExecuteNonQuery();
                    }

                    // Both columns change in one statement under one commit, so the flag and the
                    // text are never stored half-updated.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces this instance's row with one built entirely from the current property values.
        /// Every column is rewritten, including any changed in the database by the Update methods
        /// since the last load. Errors are logged and not rethrown.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                //Prevent deadlock
                if (!preventSaveRentry)
                {
                    // Set before any database work, so a call that arrives while it is set skips
                    // the write. The finally block clears it on every exit, including from a
                    // skipped call.
                    preventSaveRentry = true;

                    //Load Settings DataTable
                    string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
                    // Made here as well, so a save before any load still has a folder to put
                    // Settings.db in.
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    string fileName = "Settings.db";

                    DataTable dtAppSettings = new DataTable();

                    // Opens a fresh connection for each save; no connection is kept between calls.
                    using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
                    {
                        // Opening creates Settings.db when it is missing, in which case the file
                        // ends up holding only this instance's row.
                        conn.Open();

                        // The delete, the counter reset and the insert commit together or not at
                        // all.
                        using (var transaction = conn.BeginTransaction())
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                            {
                                cmd.CommandType = System.Data.CommandType.Text;

                                // Creating the table first also makes SQLite keep sqlite_sequence,
                                // because the table uses AUTOINCREMENT. The reset below deletes
                                // from that table.
                                cmd.ExecuteNonQuery();

                                //Replace Existing Table Data
                                cmd.CommandText = sqlDelete;
                                cmd.CommandType = System.Data.CommandType.Text;
                                cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                // The delete and the insert share one transaction, so a failure
                                // between them leaves the old row in place.
                                cmd.ExecuteNonQuery();

                                //Reset Auto Insement ID
                                cmd.CommandText = sqlResetAutoIncrement;
                                cmd.CommandType = System.Data.CommandType.Text;
                                // With the counter row gone, SQLite gives the next
                                // AppSettingsIndex one more than the largest index still in the
                                // table, across all instances. Example: with 1, 2 and 5 left by
                                // other instances, the new row gets 6.
                                cmd.ExecuteNonQuery();

                                //Insert Existing Table Data
                                cmd.CommandText = sqlInsert;
                                cmd.CommandType = System.Data.CommandType.Text;
                                // Writes back the loaded AssemblyVersion, not the running one.
                                // Only the defaults and MigrateSettings stamp the running version,
                                // and MigrateSettings compares against what is stored here.
                                cmd.Parameters.Add(new SQLiteParameter("@AssemblyVersion", AssemblyVersion));
                                cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                // Written as held. The MinimumRefreshRateMS value of 200 is not
                                // applied on save either.
                                cmd.Parameters.Add(new SQLiteParameter("@RefreshRateMS", RefreshRateMS));
                                cmd.Parameters.Add(new SQLiteParameter("@MonitorTimeEnabled", MonitorTimeEnabled));
                                cmd.Parameters.Add(new SQLiteParameter("@MonitorTime", MonitorTime));
                                cmd.Parameters.Add(new SQLiteParameter("@AutoLoadMarketsEnabled", AutoLoadMarketsEnabled));
                                // TimeSpan is stored as ticks. Example: 09:00 is 9 × 3600 ×
                                // 10,000,000 = 324,000,000,000.
                                cmd.Parameters.Add(new SQLiteParameter("@AutoLoadMarketsTime", AutoLoadMarketsTime.Ticks));
                                cmd.Parameters.Add(new SQLiteParameter("@AutoLoadMarketsRetry", AutoLoadMarketsRetry));
                                cmd.Parameters.Add(new SQLiteParameter("@LocalTimeDisplay", LocalTimeDisplay));
                                cmd.Parameters.Add(new SQLiteParameter("@BetfairEndpoint", BetfairEndPoint));
                                cmd.Parameters.Add(new SQLiteParameter("@BetdaqEndpoint", BetdaqEndPoint));
                                cmd.Parameters.Add(new SQLiteParameter("@StoreEncrytpedUsername", StoreEncrytpedUsername));
                                cmd.Parameters.Add(new SQLiteParameter("@EncrytpedUsername", EncrytpedUsername));
                                // Action texts go in exactly as held, whether or not they match an
                                // item list.
                                cmd.Parameters.Add(new SQLiteParameter("@ActionSystemSetting", ActionSystemSetting));
                                cmd.Parameters.Add(new SQLiteParameter("@ReloadMarketsWhenTargetProfit", ReloadMarketsWhenTargetProfit));
                                cmd.Parameters.Add(new SQLiteParameter("@ReloadMarketsWhenTargetLoss", ReloadMarketsWhenTargetLoss));
                                cmd.Parameters.Add(new SQLiteParameter("@StartAfterReload", StartAfterReload));
                                cmd.Parameters.Add(new SQLiteParameter("@ActionWhenTargetProfit", ActionWhenTargetProfit));
                                cmd.Parameters.Add(new SQLiteParameter("@ActionWhenTargetLoss", ActionWhenTargetLoss));
                                cmd.Parameters.Add(new SQLiteParameter("@ActionWhenTargetWinners", ActionWhenTargetWinners));
                                cmd.Parameters.Add(new SQLiteParameter("@ActionWhenTargetLosers", ActionWhenTargetLosers));
                                cmd.Parameters.Add(new SQLiteParameter("@ActionWhenLastEvent", ActionWhenLastEvent));
                                cmd.Parameters.Add(new SQLiteParameter("@ActionWhenLastEventTime", ActionWhenLastEventTime));
                                cmd.Parameters.Add(new SQLiteParameter("@ShowDesktopAlerts", ShowDesktopAlerts));
                                // Writing the value here does not raise ShowExternalBetsAction;
                                // only the property setter does that.
                                cmd.Parameters.Add(new SQLiteParameter("@ShowExternalBets", ShowExternalBets));
                                cmd.Parameters.Add(new SQLiteParameter("@ShowOnlyBetsSinceSessionStart", ShowOnlyBetsSinceSessionStart));

                                cmd.Parameters.Add(new SQLiteParameter("@DisplayAllMarkets", DisplayAllMarkets));
                                cmd.Parameters.Add(new SQLiteParameter("@DisplayAllCurrentOrders", DisplayAllCurrentOrders));
                                cmd.Parameters.Add(new SQLiteParameter("@DisplayAllResults", DisplayAllResults));
                                cmd.Parameters.Add(new SQLiteParameter("@AutoScrollMarkets", AutoScrollMarkets));
                                cmd.Parameters.Add(new SQLiteParameter("@WizardsGettingStarted", WizardsGettingStarted));

                                cmd.Parameters.Add(new SQLiteParameter("@ExpireUnsettledBetsEnabled", ExpireUnsettledBetsEnabled));
                                cmd.Parameters.Add(new SQLiteParameter("@ExpireUnsettledBetsTime", ExpireUnsettledBetsTime));

                                cmd.Parameters.Add(new SQLiteParameter("@AutoImportCSVEnabled", AutoImportCSVEnabled));
                                // Stored as ticks again, which is how LoadApplicationSettings
                                // rebuilds the TimeSpan.
                                cmd.Parameters.Add(new SQLiteParameter("@AutoImportCSVTime", AutoImportCSVTime.Ticks));
                                // This is the only text column declared to accept NULL.
                                cmd.Parameters.Add(new SQLiteParameter("@AutoImportCSVFileName", AutoImportCSVFileName));

                                cmd.Parameters.Add(new SQLiteParameter("@UnsubcribeInplayMarkets", UnsubcribeInplayMarkets));
                                cmd.Parameters.Add(new SQLiteParameter("@SkipBetLogicInplayMarkets", SkipBetLogicInplayMarkets));

                                // Bound as a double. The NUMERIC column can keep a whole number
                                // such as 0.0 as the integer 0.
                                cmd.Parameters.Add(new SQLiteParameter("@AustralianTax", AustralianTax));

                                // NaN is stored as NULL. On load a NULL is skipped and the
                                // property keeps whatever value it already had.
                                if (double.IsNaN(WindowHeight))
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowHeight", DBNull.Value));
                                }
                                else
                                {
                                    // Any real number is written, including one below 750 if it
                                    // was assigned while isDisposingWindow was true.
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowHeight", WindowHeight));
                                }

                                if (double.IsNaN(WindowWidth))
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowWidth", DBNull.Value));
                                }
                                else
                                {
                                    // A width below 1000 can only reach this line if it was
                                    // assigned while isDisposingWindow was true.
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowWidth", WindowWidth));
                                }

                                if (double.IsNaN(WindowLeft))
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowLeft", DBNull.Value));
                                }
                                else
                                {
                                    // Left and top are written with no range check; negative
                                    // values go in as they are.
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowLeft", WindowLeft));
                                }

                                if (double.IsNaN(WindowTop))
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowTop", DBNull.Value));
                                }
                                else
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@WindowTop", WindowTop));
                                }

                                // Holds the last non-null text given to the setter, since the
                                // setter ignores null.
                                cmd.Parameters.Add(new SQLiteParameter("@WindowState", WindowState));

                                // Stored as 0 for Dark and 1 for any other name.
                                // LoadApplicationSettings reads 0 back as Dark and anything else
                                // as Light.
                                if (CurrentThemeName == ThemeName.Dark.ToString())
                                {
                                    cmd.Parameters.Add(new SQLiteParameter("@Theme", Convert.ToInt32(0)));
                                }
                                else
                                {
                                    // Light, and a theme name that is still null before any load,
                                    // both take this branch and are stored as 1.
                                    cmd.Parameters.Add(new SQLiteParameter("@Theme", Convert.ToInt32(1)));
                                }

                                // Inserts the one new row for the instance. Its AppSettingsIndex
                                // comes from the counter reset above.
                                cmd.ExecuteNonQuery();
                            }

                            // Only this commit makes the delete permanent. An exception before it
                            // rolls back the delete and the insert together as the using blocks
                            // unwind.
                            transaction.Commit();
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // The failure is only logged. The caller sees no exception and the previous row
                // stays in the database.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }

            finally
            {
                preventSaveRentry = false;
            }
        }

        /// <summary>
        /// Each parameter name is the column name with "@" in front, and MigrateSettings relies on
        /// that to match old columns. A new list is built on every call. Derived defaults:
        /// MonitorTime 60 × 60 = 3600, ExpireUnsettledBetsTime 20 × 60 = 1200, and both times of
        /// day 9 hours = 324,000,000,000 ticks.
        /// </summary>
        public List<SQLiteParameter> DefaultSystemParameters()
        {
            // AssemblyVersion is the running build's version, so a freshly inserted row never
            // triggers MigrateSettings.
            var parameters = new List<SQLiteParameter>() { new SQLiteParameter("@AssemblyVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                                                            new SQLiteParameter("@Instance", instanceName),
                                                            new SQLiteParameter("@RefreshRateMS", 1000),
                                                            new SQLiteParameter("@MonitorTimeEnabled", false),
                                                            new SQLiteParameter("@MonitorTime", 60 * 60),
                                                            new SQLiteParameter("@AutoLoadMarketsEnabled", false),
                                                            new SQLiteParameter("@AutoLoadMarketsTime", TimeSpan.FromHours(9.00).Ticks),
                                                            new SQLiteParameter("@AutoLoadMarketsRetry", false),
                                                            new SQLiteParameter("@LocalTimeDisplay", Convert.ToInt32(0)),
                                                            new SQLiteParameter("@Theme", Convert.ToInt32(0)),
                                                            new SQLiteParameter("@BetfairEndpoint", "Betfair.com"),
                                                            new SQLiteParameter("@BetdaqEndpoint", "Betdaq.com"),
                                                            new SQLiteParameter("@StoreEncrytpedUsername", false),
                                                            new SQLiteParameter("@EncrytpedUsername", ""),
                                                            new SQLiteParameter("@ActionSystemSetting", "Single System"),
                                                            new SQLiteParameter("@ReloadMarketsWhenTargetProfit", false),
                                                            new SQLiteParameter("@ReloadMarketsWhenTargetLoss", false),
                                                            new SQLiteParameter("@StartAfterReload", false),
                                                            new SQLiteParameter("@ActionWhenTargetProfit", "Off"),
                                                            new SQLiteParameter("@ActionWhenTargetLoss", "Off"),
                                                            new SQLiteParameter("@ActionWhenTargetWinners", "Off"),
                                                            new SQLiteParameter("@ActionWhenTargetLosers", "Off"),
                                                            new SQLiteParameter("@ActionWhenLastEvent", "Off"),
                                                            new SQLiteParameter("@ActionWhenLastEventTime", 60),
                                                            new SQLiteParameter("@ShowDesktopAlerts", false),
                                                            new SQLiteParameter("@WindowHeight", 700),
                                                            new SQLiteParameter("@WindowWidth", 1000),
                                                            new SQLiteParameter("@WindowLeft", Convert.ToDouble(0)),
                                                            new SQLiteParameter("@WindowTop", Convert.ToDouble(0)),
                                                            new SQLiteParameter("@WindowState", "Maximized"),
                                                            new SQLiteParameter("@ShowExternalBets",false),
                                                            new SQLiteParameter("@ShowOnlyBetsSinceSessionStart",false),
                                                            new SQLiteParameter("@DisplayAllMarkets", false),
                                                            new SQLiteParameter("@DisplayAllCurrentOrders",false),
                                                            new SQLiteParameter("@DisplayAllResults",false),
                                                            new SQLiteParameter("@AutoScrollMarkets",false),
                                                            new SQLiteParameter("@WizardsGettingStarted",true),
                                                            new SQLiteParameter("@ExpireUnsettledBetsEnabled", false),
                                                            new SQLiteParameter("@ExpireUnsettledBetsTime", 20 * 60),
                                                            new SQLiteParameter("@AutoImportCSVEnabled", false),
                                                            new SQLiteParameter("@AutoImportCSVTime", TimeSpan.FromHours(9.00).Ticks),
                                                            new SQLiteParameter("@AutoImportCSVFileName", ""),
                                                            new SQLiteParameter("@UnsubcribeInplayMarkets", false),
                                                            new SQLiteParameter("@SkipBetLogicInplayMarkets", false),
                                                            new SQLiteParameter("@AustralianTax", Convert.ToDouble(0))

                                                        };
            // The caller owns the returned list. LoadApplicationSettings and the Get methods add
            // it to a command, and MigrateSettings overwrites its values with an old row's data.
            return parameters;
        }

        /// <summary>
        /// Reads the stored Theme without touching any property, inserting the default row first if
        /// the instance has none.
        /// </summary>
        public ThemeName GetTheme()
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Holds this instance's row once the loop below finishes.
            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                // Opening creates Settings.db when it is missing, so asking for the theme on a new
                // machine also creates the file and the default row.
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        cmd.ExecuteNonQuery();

                        // The same read, insert defaults and read again loop as
                        // LoadApplicationSettings.
                        while (dtAppSettings.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                dtAppSettings.Load(reader);
                            }


                            if (dtAppSettings.Rows.Count == 0)
                            {
                                //No Settings Data Found, Insert Defaults

                                cmd.CommandText = sqlInsert;
                                // The fresh defaults include @Theme 0, so for a new instance the
                                // read that follows returns 0.
                                cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    // Commits even for a plain read, so a default row inserted above is kept.
                    transaction.Commit();
                }
            }

            // Casts the stored integer straight to ThemeName. SaveSettings writes 0 for Dark and 1
            // for any other name.
            return (ThemeName)Convert.ToInt32(dtAppSettings.Rows[0]["Theme"]);
        }

        /// <summary>
        /// Reads the stored Betfair endpoint without touching any property. A missing row is
        /// created from the defaults first, so a new instance gets "Betfair.com".
        /// </summary>
        public string GetBetfairEndPointSetting()
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            // Uses a separate connection. The value read is the file's current one, which can
            // differ from the BetfairEndPoint property after an UpdateBetfairEndPoint or before a
            // SaveSettings.
            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        cmd.ExecuteNonQuery();

                        // Repeats until the instance has a row, inserting defaults if the first
                        // read finds none.
                        while (dtAppSettings.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                dtAppSettings.Load(reader);
                            }


                            if (dtAppSettings.Rows.Count == 0)
                            {
                                //No Settings Data Found, Insert Defaults

                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    transaction.Commit();
                }
            }

            // Reads the first row only. SaveSettings keeps a single row per instance, so this is
            // that row.
            return dtAppSettings.Rows[0]["BetfairEndPoint"].ToString();
        }

        /// <summary>
        /// Reads the stored Betdaq endpoint without touching any property. A missing row is created
        /// from the defaults first, so a new instance gets "Betdaq.com".
        /// </summary>
        public string GetBetdaqEndPointSetting()
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";


            // Uses its own connection and transaction, separate from any other call on this
            // object.
            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        cmd.ExecuteNonQuery();

                        while (dtAppSettings.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                dtAppSettings.Load(reader);
                            }


                            if (dtAppSettings.Rows.Count == 0)
                            {
                                //No Settings Data Found, Insert Defaults

                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    transaction.Commit();
                }
            }

            // Returns the stored text; a property change that has not been saved yet is not seen
            // here.
            return dtAppSettings.Rows[0]["BetdaqEndPoint"].ToString();
        }

        /// <summary>
        /// Reads the stored flag and encrypted text without touching any property, inserting the
        /// default row first if the instance has none. The defaults are false and "".
        /// </summary>
        public EncrytpedUsername GetEncrytpedUsernameSetting()
        {
            //Load Settings DataTable
            string folderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            DataTable dtAppSettings = new DataTable();
            string fileName = "Settings.db";

            using (SQLiteConnection conn = new SQLiteConnection(@"Data Source=" + folderPath + fileName + ";" + "Version=3;"))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;

                        cmd.ExecuteNonQuery();

                        while (dtAppSettings.Rows.Count == 0)
                        {
                            cmd.CommandText = sqlSelect;
                            cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                dtAppSettings.Load(reader);
                            }


                            if (dtAppSettings.Rows.Count == 0)
                            {
                                //No Settings Data Found, Insert Defaults

                                cmd.CommandText = sqlInsert;
                                cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    // A default row inserted on this read is kept, so a later
                    // UpdateEncrytpedUsername for a new instance finds a row to change.
                    transaction.Commit();
                }
            }

            // Takes the first row, as the other Get methods do.
            DataRow newRow = dtAppSettings.Rows[0];

            // Both values are returned exactly as stored.
            EncrytpedUsername encrytpedUsername = new EncrytpedUsername
            {
                StoreEncrytpedUsername = Convert.ToBoolean(newRow["StoreEncrytpedUsername"]),
                UsernameEncrytped = newRow["EncrytpedUsername"].ToString()
            };

            // A new object on each call. Changing it stores nothing until it is passed to
            // UpdateEncrytpedUsername.
            return encrytpedUsername;
        }
        #endregion Private Methods

        #region View Model Methods

        #region Theme         
        /// <summary>
        /// Set once in the constructor; none of the list properties is saved to the database.
        /// </summary>
        private List<string> themeListItems;
        /// <summary>
        /// Filled with ThemeName names. SaveSettings compares CurrentThemeName with
        /// ThemeName.Dark.ToString() as text.
        /// </summary>
        public List<string> ThemeListItems
        {
            get { return themeListItems; }
            set
            {
                // The list is compared by reference. Assigning a different list with the same
                // items still raises a change, while editing the held list raises nothing.
                if (themeListItems != value)
                {
                    themeListItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ThemeListItems));
                }
            }
        }

        /// <summary>
        /// Starts null; LoadApplicationSettings sets it to the Dark or Light name.
        /// </summary>
        private string currentThemeName;
        public string CurrentThemeName
        {
            get
            {
                return currentThemeName;
            }

            set
            {
                // The border colours are set before the change is raised, so anything bound to the
                // theme name sees colours that already match it.
                if (currentThemeName != value)
                {
                    currentThemeName = value;
                    // Each change of name recomputes both border colours from ColorHelper for the
                    // new name, using the "Border1" and "Border2" keys.
                    Border1Color = ColorHelper.GetHexColor(currentThemeName, "Border1");
                    Border2Color = ColorHelper.GetHexColor(currentThemeName, "Border2");

                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.CurrentThemeName));
                }
            }
        }
        #endregion Theme

        #region Assembly Version
        /// <summary>
        /// The version text from the stored row. SaveSettings writes it back, and MigrateSettings
        /// compares the file's copy with the running version.
        /// </summary>
        private string assemblyVersion;
        public string AssemblyVersion
        {
            get
            {
                return assemblyVersion;
            }
            set
            {
                if (assemblyVersion != value)
                {
                    assemblyVersion = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AssemblyVersion));
                }

            }
        }
        #endregion Assembly Version

        #region Refresh Rate (MS)       
        /// <summary>
        /// The default row stores 1000.
        /// </summary>
        private int refreshRateMS;
        public int RefreshRateMS
        {
            get
            {
                return refreshRateMS;
            }
            set
            {
                // As in most setters here, an equal value is ignored, so reloading an unchanged
                // value raises nothing for this property.
                if (refreshRateMS != value)
                {
                    refreshRateMS = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.RefreshRateMS));
                }
            }
        }

        /// <summary>
        /// Neither the RefreshRateMS setter nor the load applies this minimum.
        /// </summary>
        public int MinimumRefreshRateMS
        {
            get
            {
                return 200;
            }
        }

        #endregion Refresh Rate (MS)

        #region Monitor Time

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool monitorTimeEnabled;
        public bool MonitorTimeEnabled
        {
            get
            {
                return monitorTimeEnabled;
            }
            set
            {
                if (monitorTimeEnabled != value)
                {
                    monitorTimeEnabled = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.MonitorTimeEnabled));
                }
            }
        }

        /// <summary>
        /// Defaults to 3600, and the region labels it in seconds.
        /// </summary>
        private int monitorTime;
        public int MonitorTime
        {
            get
            {
                return monitorTime;
            }
            set
            {
                if (monitorTime != value)
                {
                    monitorTime = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.MonitorTime));
                }
            }
        }
        #endregion Monitor Time (s)

        #region Expire Unsettled Bets

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool expireUnsettledBetsEnabled;
        public bool ExpireUnsettledBetsEnabled
        {
            get
            {
                return expireUnsettledBetsEnabled;
            }
            set
            {
                if (expireUnsettledBetsEnabled != value)
                {
                    expireUnsettledBetsEnabled = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ExpireUnsettledBetsEnabled));
                }
            }
        }

        /// <summary>
        /// Defaults to 1200.
        /// </summary>
        private int expireUnsettledBetsTime;
        public int ExpireUnsettledBetsTime
        {
            get
            {
                return expireUnsettledBetsTime;
            }
            set
            {
                if(expireUnsettledBetsTime != value)
                {
                    expireUnsettledBetsTime = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ExpireUnsettledBetsTime));
                }
            }
        }

        #endregion Cancel Unsettled Bets

        #region Auto Load Markets

        private bool autoLoadMarketsEnabled;
        public bool AutoLoadMarketsEnabled
        {
            get
            {
                return autoLoadMarketsEnabled;
            }
            set
            {
                if (autoLoadMarketsEnabled != value)
                {
                    autoLoadMarketsEnabled = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoLoadMarketsEnabled));
                }
            }
        }

        /// <summary>
        /// Persisted as ticks, so the stored integer is the TimeSpan's full tick count.
        /// </summary>
        private TimeSpan autoLoadMarketsTime;
        public TimeSpan AutoLoadMarketsTime
        {
            get
            {
                return autoLoadMarketsTime;
            }
            set
            {
                // TimeSpan equality compares tick counts, so assigning the same time again raises
                // nothing.
                if (autoLoadMarketsTime != value)
                {
                    autoLoadMarketsTime = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoLoadMarketsTime));
                }
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool autoLoadMarketsRetry;
        public bool AutoLoadMarketsRetry
        {
            get
            {
                return autoLoadMarketsRetry;
            }
            set
            {
                if (autoLoadMarketsRetry != value)
                {
                    autoLoadMarketsRetry = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoLoadMarketsRetry));
                }
            }
        }
        #endregion Auto Load Markets

        #region Unsubcribe Inplay markets
        /// <summary>
        /// Defaults to false; the column name uses the same spelling as the property.
        /// </summary>
        private bool unsubcribeInplayMarkets;
        public bool UnsubcribeInplayMarkets
        {
            get
            {
                return unsubcribeInplayMarkets;
            }
            set
            {
                if (unsubcribeInplayMarkets != value)
                {
                    unsubcribeInplayMarkets = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.UnsubcribeInplayMarkets));
                }
            }
        }
        #endregion Unsubcribe Inplay markets

        #region Skip Bet Logic Inplay markets

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool skipBetLogicInplayMarkets;
        public bool SkipBetLogicInplayMarkets
        {
            get
            {
                return skipBetLogicInplayMarkets;
            }
            set
            {
                if (skipBetLogicInplayMarkets != value)
                {
                    skipBetLogicInplayMarkets = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.SkipBetLogicInplayMarkets));
                }
            }
        }
        #endregion Skip Bet Logic Inplay markets

        #region AustralianTax
        /// <summary>
        /// Defaults to 0 and is stored in a NUMERIC column.
        /// </summary>
        private double australianTax;
        public double AustralianTax
        {
            get
            {
                return australianTax;
            }

            set
            {
                // Exact double comparison. A NaN assignment raises a change every time, since NaN
                // never equals itself.
                if(australianTax != value)
                {
                    australianTax = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AustralianTax));
                }
            }
        }
        #endregion AustralianTax

        #region Local Time Display         
        /// <summary>
        /// Defaults to 0 and is stored in an INTEGER column.
        /// </summary>
        private int localTimeDisplay;
        public int LocalTimeDisplay
        {
            get
            {
                return localTimeDisplay;
            }
            set
            {
                if (localTimeDisplay != value)
                {
                    localTimeDisplay = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.LocalTimeDisplay));
                }
            }
        }
        #endregion Local Time Display

        #region BetfairEndPoint
        /// <summary>
        /// The default row stores "Betfair.com".
        /// </summary>
        private string betfairEndPoint;
        public string BetfairEndPoint
        {
            get
            {
                return betfairEndPoint;
            }
            set
            {
                // The != operator on strings is ordinal, so a change in letter case alone counts
                // as a change.
                if (betfairEndPoint != value)
                {
                    betfairEndPoint = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.BetfairEndPoint));
                }
            }
        }
        #endregion BetfairEndPoint

        #region BetdaqEndPoint
        /// <summary>
        /// The default row stores "Betdaq.com".
        /// </summary>
        private string betdaqEndPoint;
        public string BetdaqEndPoint
        {
            get
            {
                return betdaqEndPoint;
            }
            set
            {
                if (betdaqEndPoint != value)
                {
                    betdaqEndPoint = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.BetdaqEndPoint));
                }
            }
        }
        #endregion BetdaqEndPoint

        #region Action System Setting
        /// <summary>
        /// Set once in the constructor to the two choices; SaveSettings does not store this list.
        /// </summary>
        private List<string> actionSystemSettingItems;
        public List<string> ActionSystemSettingItems
        {
            get { return actionSystemSettingItems; }
            set
            {
                if (actionSystemSettingItems != value)
                {
                    actionSystemSettingItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionSystemSettingItems));
                }
            }
        }

        /// <summary>
        /// Defaults to "Single System", the second entry of ActionSystemSettingItems.
        /// </summary>
        private string actionSystemSetting;
        public string ActionSystemSetting
        {
            get
            {
                return actionSystemSetting;
            }
            set
            {
                if (actionSystemSetting != value)
                {
                    actionSystemSetting = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionSystemSetting));
                }
            }
        }
        #endregion Action System Setting

        #region Reload Markets When Target Profit/Loss
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool reloadMarketsWhenTargetProfit;
        public bool ReloadMarketsWhenTargetProfit
        {
            get
            {
                return reloadMarketsWhenTargetProfit;
            }
            set
            {
                if (reloadMarketsWhenTargetProfit != value)
                {
                    reloadMarketsWhenTargetProfit = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ReloadMarketsWhenTargetProfit));
                }
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool reloadMarketsWhenTargetLoss;
        public bool ReloadMarketsWhenTargetLoss
        {
            get
            {
                return reloadMarketsWhenTargetLoss;
            }
            set
            {
                if (reloadMarketsWhenTargetLoss != value)
                {
                    reloadMarketsWhenTargetLoss = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ReloadMarketsWhenTargetLoss));
                }
            }
        }
        #endregion Reload Markets When Target Profit/Loss
        #region StartAfterReload
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool startAfterReload;
        public bool StartAfterReload
        {
            get
            {
                return startAfterReload;
            }
            set
            {
                if (startAfterReload != value)
                {
                    startAfterReload = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.StartAfterReload));
                }
            }
        }
        #endregion StartAfterReload
        #region Action When Target <x>
        /// <summary>
        /// Defaults to "Off", the first entry of ActionWhenTargetProfitItems.
        /// </summary>
        private string actionWhenTargetProfit;
        public string ActionWhenTargetProfit
        {
            get
            {
                return actionWhenTargetProfit;
            }
            set
            {
                if (actionWhenTargetProfit != value)
                {
                    actionWhenTargetProfit = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetProfit));
                }
            }
        }

        /// <summary>
        /// Defaults to "Off", the first entry of ActionWhenTargetLossItems.
        /// </summary>
        private string actionWhenTargetLoss;
        public string ActionWhenTargetLoss
        {
            get
            {
                return actionWhenTargetLoss;
            }
            set
            {
                if (actionWhenTargetLoss != value)
                {
                    actionWhenTargetLoss = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetLoss));
                }
            }
        }

        /// <summary>
        /// Defaults to "Off", the first entry of ActionWhenTargetWinnersItems.
        /// </summary>
        private string actionWhenTargetWinners;
        public string ActionWhenTargetWinners
        {
            get
            {
                return actionWhenTargetWinners;
            }
            set
            {
                if (actionWhenTargetWinners != value)
                {
                    actionWhenTargetWinners = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetWinners));
                }
            }
        }

        /// <summary>
        /// Defaults to "Off", the first entry of ActionWhenTargetLosersItems.
        /// </summary>
        private string actionWhenTargetLosers;
        public string ActionWhenTargetLosers
        {
            get
            {
                return actionWhenTargetLosers;
            }
            set
            {
                if (actionWhenTargetLosers != value)
                {
                    actionWhenTargetLosers = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetLosers));
                }
            }
        }

        /// <summary>
        /// Defaults to "Off", the first entry of ActionWhenLastEventItems.
        /// </summary>
        private string actionWhenLastEvent;
        public string ActionWhenLastEvent
        {
            get
            {
                return actionWhenLastEvent;
            }
            set
            {
                if (actionWhenLastEvent != value)
                {
                    actionWhenLastEvent = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenLastEvent));
                }
            }
        }

        /// <summary>
        /// Defaults to 60.
        /// </summary>
        private int actionWhenLastEventTime;
        public int ActionWhenLastEventTime
        {
            get
            {
                return actionWhenLastEventTime;
            }
            set
            {
                if (actionWhenLastEventTime != value)
                {
                    actionWhenLastEventTime = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenLastEventTime));
                }
            }
        }

        /// <summary>
        /// Filled in the constructor with the four action texts.
        /// </summary>
        private List<string> actionWhenTargetProfitItems;
        public List<string> ActionWhenTargetProfitItems
        {
            get { return actionWhenTargetProfitItems; }
            set
            {
                if (actionWhenTargetProfitItems != value)
                {
                    actionWhenTargetProfitItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetProfitItems));
                }
            }
        }

        private List<string> actionWhenTargetLossItems;
        public List<string> ActionWhenTargetLossItems
        {
            get { return actionWhenTargetLossItems; }
            set
            {
                if (actionWhenTargetLossItems != value)
                {
                    actionWhenTargetLossItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetLossItems));
                }
            }
        }

        private List<string> actionWhenTargetWinnersItems;
        public List<string> ActionWhenTargetWinnersItems
        {
            get { return actionWhenTargetWinnersItems; }
            set
            {
                if (actionWhenTargetWinnersItems != value)
                {
                    actionWhenTargetWinnersItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetWinnersItems));
                }
            }
        }

        private List<string> actionWhenTargetLosersItems;
        public List<string> ActionWhenTargetLosersItems
        {
            get { return actionWhenTargetLosersItems; }
            set
            {
                if (actionWhenTargetLosersItems != value)
                {
                    actionWhenTargetLosersItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenTargetLosersItems));
                }
            }
        }

        private List<string> actionWhenLastEventItems;
        public List<string> ActionWhenLastEventItems
        {
            get { return actionWhenLastEventItems; }
            set
            {
                if (actionWhenLastEventItems != value)
                {
                    actionWhenLastEventItems = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ActionWhenLastEventItems));
                }
            }
        }
        #endregion Action When Target <x>

        #region ShowDesktopAlerts		
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool showDesktopAlerts;
        public bool ShowDesktopAlerts
        {
            get
            {
                return showDesktopAlerts;
            }
            set
            {
                if (showDesktopAlerts != value)
                {
                    showDesktopAlerts = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ShowDesktopAlerts));
                }
            }
        }
        #endregion

        #region WindowHeight	
        /// <summary>
        /// Starts at 0 until the first load assigns it.
        /// </summary>
        private double windowHeight;
        public double WindowHeight
        {
            get
            {
                return windowHeight;
            }
            set
            {
                // While isDisposingWindow is false, any value below 750 is stored as 750. Example:
                // 600 becomes 750. NaN passes through unchanged because it compares false with
                // 750, and since NaN never equals the stored value, every NaN assignment raises a
                // change.
                if (windowHeight != value)
                {
                    //dont allow window to shrink when closing
                    //causes flicker within MainWindow_OnClosing_CheckNewTrades()
                    if (value < 750 && !isDisposingWindow)
                    {
                        // The check compares the incoming value, not the floored one. With 750
                        // held, assigning 600 still stores 750 and raises a change.
                        this.windowHeight = 750;
                    }
                    else
                    {
                        // Values of 750 or more, and any value while isDisposingWindow is true,
                        // are stored exactly.
                        this.windowHeight = value;
                    }

                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.WindowHeight));
                }
            }
        }
        /// <summary>
        /// While true, the height and width setters store values below their minimums as given.
        /// </summary>
        public bool isDisposingWindow
        {
            // Starts false, so the floors apply until something sets it true. They stay lifted
            // until it is set back.
            get;set;
        }
        #endregion	

        #region WindowWidth		
        /// <summary>
        /// Starts at 0 until the first load assigns it.
        /// </summary>
        private double windowWidth;
        public double WindowWidth
        {
            get
            {
                return windowWidth;
            }
            set
            {
                // While isDisposingWindow is false, any value below 1000 is stored as 1000.
                // Example: 800 becomes 1000. NaN passes through unchanged.
                if (windowWidth != value)
                {

                    //dont allow window to shrink when closing
                    //causes flicker within MainWindow_OnClosing_CheckNewTrades()
                    if (value < 1000 && !isDisposingWindow)
                    {
                        // As with height, assigning 800 while 1000 is held stores 1000 again and
                        // still raises a change.
                        this.windowWidth = 1000;
                    }
                    else
                    {
                        this.windowWidth = value;
                    }
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.WindowWidth));
                }
            }
        }
        #endregion

        #region WindowLeft	
        /// <summary>
        /// No floor or ceiling; a negative position is accepted as given.
        /// </summary>
        private double windowLeft;
        public double WindowLeft
        {
            get
            {
                return windowLeft;
            }
            set
            {
                // NaN never equals the held value, so each NaN assignment raises a change.
                if (windowLeft != value)
                {
                    windowLeft = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.WindowLeft));
                }
            }
        }
        #endregion		

        #region WindowTop	
        private double windowTop;
        public double WindowTop
        {
            get
            {
                return windowTop;
            }
            set
            {
                if (windowTop != value)
                {
                    windowTop = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.WindowTop));
                }
            }
        }
        #endregion			

        #region WindowState	
        /// <summary>
        /// Starts null. Because the setter ignores null, it never returns to null once it has been
        /// given text.
        /// </summary>
        private string windowState;
        public string WindowState
        {
            get
            {
                return windowState;
            }
            set
            {
                // A null is ignored and the last value kept. Any other value raises a change, even
                // one equal to the current value.
                if (value != null)
                {
                    windowState = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.WindowState));
                }
            }
        }
        #endregion

        #region StoreEncrytpedUSername
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool storeEncrytpedUsername;
        public bool StoreEncrytpedUsername
        {
            get
            {
                return storeEncrytpedUsername;
            }
            set
            {
                if (storeEncrytpedUsername != value)
                {
                    storeEncrytpedUsername = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.StoreEncrytpedUsername));
                }
            }
        }
        #endregion 

        #region EncrytpedUsername
        /// <summary>
        /// Holds the text exactly as stored; the default is an empty string.
        /// </summary>
        private string encrytpedUsername;
        public string EncrytpedUsername
        {
            get
            {
                return encrytpedUsername;
            }
            set
            {
                if (encrytpedUsername != value)
                {
                    encrytpedUsername = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.EncrytpedUsername));
                }
            }
        }
        #endregion

        #region Show External Bets
        /// <summary>
        /// Defaults to false. A load that reads a different value, such as a stored true on the
        /// first load, raises ShowExternalBetsAction.
        /// </summary>
        private bool showExternalBets;
        public bool ShowExternalBets
        {
            get
            {
                return showExternalBets;
            }
            set
            {
                if (showExternalBets != value)
                {
                    showExternalBets = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ShowExternalBets));
                    // The event is raised after the property change notification, on the thread
                    // doing the assignment.
                    RaiseShowExternalBetsAction();
                }
            }
        }

        /// <summary>
        /// Runs each subscriber in subscription order on the caller's thread. An exception from a
        /// handler travels back through the ShowExternalBets setter to whoever assigned it, which
        /// can be LoadApplicationSettings in the middle of a load.
        /// </summary>
        private void RaiseShowExternalBetsAction()
        {
            // The event is null when nothing has subscribed.
            if(ShowExternalBetsAction!=null)
            {
                ShowExternalBetsAction();
            }
        }
        #endregion Show External Bets

        #region Show Only Bets Since Session Start
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool showOnlyBetsSinceSessionStart;
        public bool ShowOnlyBetsSinceSessionStart
        {
            get
            {
                return showOnlyBetsSinceSessionStart;
            }
            set
            {
                if (showOnlyBetsSinceSessionStart != value)
                {
                    showOnlyBetsSinceSessionStart = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.ShowOnlyBetsSinceSessionStart));
                }
            }
        }
        #endregion Show Only Bets Since Session Start		

        #region Border 1 Color		
        /// <summary>
        /// Set from ColorHelper whenever CurrentThemeName changes. It can also be set directly, and
        /// the next theme change overwrites that value.
        /// </summary>
        private string border1Color;
        public string Border1Color
        {
            get
            {
                return border1Color;
            }
            set
            {
                if (value != this.border1Color)
                {
                    this.border1Color = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.Border1Color));
                }
            }
        }
        #endregion	

        #region Border 2 Color		
        /// <summary>
        /// Filled together with Border1Color from the same theme name, using the "Border2" key.
        /// </summary>
        private string border2Color;
        public string Border2Color
        {
            get
            {
                return border2Color;
            }
            set
            {
                if (value != this.border2Color)
                {
                    this.border2Color = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.Border2Color));
                }
            }
        }
        #endregion	

        #region DisplayAllMarkets	
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool displayAllMarkets;
        public bool DisplayAllMarkets
        {
            get
            {
                return displayAllMarkets;
            }
            set
            {
                if (displayAllMarkets != value)
                {
                    displayAllMarkets = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.DisplayAllMarkets));
                }
            }
        }
        #endregion

        #region AutoScrollMarkets
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool autoScrollMarkets;
        public bool AutoScrollMarkets
        {
            get
            {
                return autoScrollMarkets;
            }
            set
            {
                if (autoScrollMarkets != value)
                {
                    autoScrollMarkets = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoScrollMarkets));
                }
            }
        }
        #endregion

        #region WizardsGettingStarted
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool wizardsGettingStarted;
        public bool WizardsGettingStarted
        {
            get
            {
                return wizardsGettingStarted;
            }
            set
            {
                if (wizardsGettingStarted != value)
                {
                    wizardsGettingStarted = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.WizardsGettingStarted));
                }
            }
        }
        #endregion
        #region DisplayAllCurrentOrders
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool displayAllCurrentOrders;
        public bool DisplayAllCurrentOrders
        {
            get
            {
                return displayAllCurrentOrders;
            }
            set
            {
                if (displayAllCurrentOrders != value)
                {
                    displayAllCurrentOrders = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.DisplayAllCurrentOrders));
                }
            }
        }
        #endregion	

        #region DisplayAllResults
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool displayAllResults;
        public bool DisplayAllResults
        {
            get
            {
                return displayAllResults;
            }
            set
            {
                if (displayAllResults != value)
                {
                    displayAllResults = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.DisplayAllResults));
                }
            }
        }
        #endregion

        #region Auto Import CSV Settings

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool autoImportCSVEnabled;
        public bool AutoImportCSVEnabled
        {
            get
            {
                return autoImportCSVEnabled;
            }
            set
            {
                if (autoImportCSVEnabled != value)
                {
                    autoImportCSVEnabled = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoImportCSVEnabled));
                }
            }
        }

        /// <summary>
        /// Defaults to 9 hours and is stored as ticks, like AutoLoadMarketsTime.
        /// </summary>
        private TimeSpan autoImportCSVTime;
        public TimeSpan AutoImportCSVTime
        {
            get
            {
                return autoImportCSVTime;
            }
            set
            {
                if (autoImportCSVTime != value)
                {
                    autoImportCSVTime = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoImportCSVTime));
                }
            }
        }

        /// <summary>
        /// Starts null. Right after a load it is not null, because a stored NULL reads as an empty
        /// string.
        /// </summary>
        private string autoImportCSVFileName;
        public string AutoImportCSVFileName
        {
            get
            {
                return autoImportCSVFileName;
            }
            set
            {
                if (autoImportCSVFileName != value)
                {
                    autoImportCSVFileName = value;
                    OnPropertyChanged(PropertyOf<ApplicationSettings>.Resolve(x => x.AutoImportCSVFileName));
                }
            }
        }
        #endregion AutoImportCSV Settings

        #endregion View Model Methods
        #region Migrate Settings
        /// <summary>
        /// Runs only when the AssemblyVersion in the first tblAppSettings row differs from the
        /// running assembly's version. It reads every known settings table, rebuilds each row on
        /// top of the new layout's defaults, renames the old file to a timestamped backup, and
        /// writes the rebuilt rows into a fresh Settings.db. Every failure is logged and swallowed,
        /// so a caller cannot tell whether a migration happened.
        /// </summary>
        public void MigrateSettings()
        {
            try
            {
                // The same folder and file name as every other method, so the check targets the
                // live Settings.db.
                string settingsFolderPath = Path.Combine(BetBotProVersion.AppDataPath, @"db\");
                string settingsFileName = "Settings.db";
                // Path.Combine here and the plain concatenation in the connection string point at
                // the same file only because the folder path ends in a separator.
                string settingsFilePath = Path.Combine(settingsFolderPath, settingsFileName);

                //If db folder not exist, return, nothing to migrate
                if (!Directory.Exists(settingsFolderPath))
                {
                    // Returning here creates nothing; the folder appears only when another method
                    // in this class runs.
                    return;
                }

                //If settings file not exist, return, nothing to migrate
                if (!File.Exists(settingsFilePath))
                {
                    // With no file there is no old data. The first load later writes a row stamped
                    // with the running version.
                    return;
                }

                //Check if settings file needs migrating
                DataTable dtResult = new DataTable();
                // Built once and reused for the version check, for the full read and, after the
                // move, for the new file at the same path.
                string connectionString = @"Data Source=" + settingsFolderPath + settingsFileName + ";" + "Version=3;";

                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    // The file is known to exist by now, so this opens the old data rather than
                    // creating an empty file.
                    conn.Open();

                    using (var transaction = conn.BeginTransaction())
                    {
                        // If the file has no tblAppSettings table, this query throws. The catch
                        // below logs it and no migration is done.
                        using (var cmd = new SQLiteCommand("SELECT * FROM tblAppSettings", conn))
                        {
                            using (var reader = cmd.ExecuteReader())
                            {
                                // Holds every instance's row, not only this object's, and all of
                                // them are carried into the new file.
                                dtResult.Load(reader);
                            }
                        }

                        // Ends the read-only transaction; nothing was written.
                        transaction.Commit();
                    }
                }

                // An empty table has no version to compare. The next load inserts a default row
                // stamped with the running version, so nothing is migrated then either.
                if (dtResult.Rows.Count == 0)
                {
                    return;
                }

                // Only the first row's version is checked. All instances and all tables are
                // rewritten together on the strength of that one comparison.
                string storedAssemblyVersion = dtResult.Rows[0]["AssemblyVersion"].ToString();
                // Taken the same way as in DefaultSystemParameters, so a row inserted by this
                // build carries exactly this text.
                string currentAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // The versions are compared as text, not ordered, so any difference counts,
                // including running an older build against a newer file.
                if (storedAssemblyVersion != currentAssemblyVersion)
                {
                    //Load Settings Data
                    DataTable dtInstances = new DataTable();
                    // One DataTable per old table; each one stays empty when its source table is
                    // absent.
                    DataTable dtSystemSettings = new DataTable();
                    DataTable dtMarketSettings = new DataTable();
                    DataTable dtLayoutSettings = new DataTable();
                    DataTable dtGlobalSettings = new DataTable();

                    using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                    {
                        // Opens a second connection to the old file; the first one was closed
                        // after the version check.
                        conn.Open();

                        using (var transaction = conn.BeginTransaction())
                        {
                            #region Check If Table Exist

                            // ExecuteScalar returns null when sqlite_master has no matching row,
                            // and Convert.ToInt32(null) is 0. So a table that does not exist
                            // leaves its DataTable empty instead of throwing.
                            using (var cmd = new SQLiteCommand(@"SELECT 1 FROM sqlite_master WHERE type='table' AND name = 'tblInstances'", conn))
                            {
                                // A present table makes the scalar 1, and the same command is then
                                // reused to read all of its rows.
                                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                                {
                                    cmd.CommandText = "SELECT * FROM tblInstances";

                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        dtInstances.Load(reader);
                                    }
                                }
                            }

                            // The same existence check and read, for tblSystemSettings.
                            using (var cmd = new SQLiteCommand(@"SELECT 1 FROM sqlite_master WHERE type='table' AND name = 'tblSystemSettings'", conn))
                            {
                                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                                {
                                    cmd.CommandText = "SELECT * FROM tblSystemSettings";

                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        dtSystemSettings.Load(reader);
                                    }
                                }
                            }

                            // The same check and read, for tblMarketSettings.
                            using (var cmd = new SQLiteCommand(@"SELECT 1 FROM sqlite_master WHERE type='table' AND name = 'tblMarketSettings'", conn))
                            {
                                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                                {
                                    cmd.CommandText = "SELECT * FROM tblMarketSettings";

                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        dtMarketSettings.Load(reader);
                                    }
                                }
                            }

                            using (var cmd = new SQLiteCommand(@"SELECT 1 FROM sqlite_master WHERE type='table' AND name = 'tblLayout'", conn))
                            {
                                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                                {
                                    cmd.CommandText = "SELECT * FROM tblLayout";

                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        dtLayoutSettings.Load(reader);
                                    }
                                }
                            }


                            // The same check and read, for tblGlobalSettings.
                            using (var cmd = new SQLiteCommand(@"SELECT 1 FROM sqlite_master WHERE type='table' AND name = 'tblGlobalSettings'", conn))
                            {
                                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                                {
                                    cmd.CommandText = "SELECT * FROM tblGlobalSettings";

                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        dtGlobalSettings.Load(reader);
                                    }
                                }
                            }


                            #endregion Check If Table Exist

                            // All reading ends here and this connection is disposed before the
                            // file is moved further down.
                            transaction.Commit();
                        }
                    }

                    #region instances

                    // One parameter list per old instance row, kept in read order; the rows are
                    // inserted in that order.
                    var newInstances = new List<List<SQLiteParameter>>();

                    // An absent or empty tblInstances leaves this list empty.
                    if (dtInstances.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtInstances.Rows)
                        {
                            // Each old row starts from a fresh set of new-layout defaults. A
                            // default whose name, without the "@", matches an old column takes the
                            // old value. A default with no old column keeps its default. An old
                            // column with no matching default is dropped.
                            var parameters = new InstanceSettings().DefaultSystemParameters();

                            // The loop walks the new defaults, not the old columns. A column
                            // renamed between layouts is treated as new and keeps its default,
                            // while its old name is dropped.
                            foreach (SQLiteParameter parameter in parameters)
                            {
                                // Removing the "@" gives the column name, so "@RefreshRateMS"
                                // becomes "RefreshRateMS".
                                string parameterName = parameter.ParameterName.Replace("@", "");

                                if (row.Table.Columns.Contains(parameterName))
                                {
                                    // Stamping the running version means the next start finds
                                    // matching versions and does not migrate again.
                                    if (parameterName == "AssemblyVersion")
                                    {
                                        parameter.Value = currentAssemblyVersion;
                                    }
                                    else if (row.IsNull(parameterName))
                                    {
                                        // A NULL in the old row is carried over as NULL rather
                                        // than replaced by the default value.
                                        parameter.Value = DBNull.Value;
                                    }
                                    else if (parameter.DbType == DbType.Boolean)
                                    {
                                        // The default parameter's DbType picks the conversion, not
                                        // the old column's type. So a column whose default is a
                                        // bool has its stored 0 or 1 read back as false or true.
                                        parameter.Value = Convert.ToBoolean(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Decimal)
                                    {
                                        // Decimal, Double, Int32 and Int64 use the matching
                                        // Convert call, which throws on an old value that cannot
                                        // be converted. That happens before the file is moved, so
                                        // the outer catch logs it and the old file is left as it
                                        // was.
                                        parameter.Value = Convert.ToDecimal(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Double)
                                    {
                                        parameter.Value = Convert.ToDouble(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int32)
                                    {
                                        parameter.Value = Convert.ToInt32(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int64)
                                    {
                                        parameter.Value = Convert.ToInt64(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.String)
                                    {
                                        // String defaults take the text form of the old value,
                                        // whatever type the old column held.
                                        parameter.Value = row[parameterName].ToString();
                                    }
                                    else
                                    {
                                        // A default whose DbType is none of the handled ones keeps
                                        // its default value. Only this log line records that the
                                        // old value was not copied.
                                        NLog.Log(global::NLog.LogLevel.Error, string.Format("MigrateSettings() Parameter {0} Type {1} not found for tblInstances",parameterName, parameter.DbType), "Logs");
                                    }
                                }
                            }

                            // Added once every default has been checked against the old row.
                            newInstances.Add(parameters);
                        }
                    }
                    #endregion instances

                    #region app settings
                    // Built from dtResult, the rows already read for the version check, so
                    // tblAppSettings is not read a second time.
                    var newAppSettings = new List<List<SQLiteParameter>>();

                    // Always true here, because an empty dtResult returned earlier.
                    if (dtResult.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtResult.Rows)
                        {
                            // DefaultSystemParameters builds new parameter objects on every call.
                            // That matters here because each row overwrites the values of its own
                            // list.
                            var parameters = DefaultSystemParameters();

                            foreach (SQLiteParameter parameter in parameters)
                            {
                                string parameterName = parameter.ParameterName.Replace("@", "");

                                if (row.Table.Columns.Contains(parameterName))
                                {
                                    if (parameterName == "AssemblyVersion")
                                    {
                                        parameter.Value = currentAssemblyVersion;
                                    }
                                    else if (row.IsNull(parameterName))
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                    else if (parameter.DbType == DbType.Boolean)
                                    {
                                        parameter.Value = Convert.ToBoolean(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Decimal)
                                    {
                                        parameter.Value = Convert.ToDecimal(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Double)
                                    {
                                        // Defaults built from a double, such as AustralianTax,
                                        // WindowLeft and WindowTop, are matched here when their
                                        // DbType is Double.
                                        parameter.Value = Convert.ToDouble(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int32)
                                    {
                                        // Int32 defaults such as Theme, RefreshRateMS and
                                        // LocalTimeDisplay narrow the Int64 that SQLite returns
                                        // for an INTEGER column.
                                        parameter.Value = Convert.ToInt32(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int64)
                                    {
                                        // When the default is an Int64, the old value is converted
                                        // to long. A tick count such as 324,000,000,000 would not
                                        // fit Int32, whose maximum is 2,147,483,647.
                                        parameter.Value = Convert.ToInt64(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.String)
                                    {
                                        parameter.Value = row[parameterName].ToString();
                                    }
                                    else
                                    {
                                        NLog.Log(global::NLog.LogLevel.Error, string.Format("MigrateSettings() Parameter {0} Type {1} not found for tblAppSettings", parameterName, parameter.DbType), "Logs");
                                    }
                                }
                            }

                            newAppSettings.Add(parameters);
                        }
                    }

                    #endregion app settings

                    #region system settings
                    // Counts system rows per instance in the order they are read, so SystemIndex
                    // is renumbered from 1 within each instance. Example: rows for instances A, A,
                    // B, A get 1, 2, 1, 3.
                    Dictionary<string, int> hashIndexes = new Dictionary<string, int>();
                    // One list per old system row, kept in read order.
                    var newSystemSettings = new List<List<SQLiteParameter>>();

                    if (dtSystemSettings.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtSystemSettings.Rows)
                        {
                            //Instance No
                            string instanceName = row["Instance"].ToString();

                            int systemIndex;

                            // The local instanceName here hides the property of the same name and
                            // holds the old row's Instance text.
                            if (hashIndexes.TryGetValue(instanceName, out systemIndex))
                            {
                                // An instance seen before gets one more than its last number.
                                systemIndex++;
                                hashIndexes[instanceName] = systemIndex;
                            }
                            else
                            {
                                // The first row for an instance gets 1.
                                systemIndex = 1;
                                hashIndexes.Add(instanceName, systemIndex);
                            }

                            var parameters = new SystemSettings().DefaultSystemParameters();
                            foreach (SQLiteParameter parameter in parameters)
                            {
                                string parameterName = parameter.ParameterName.Replace("@", "");


                                if (row.Table.Columns.Contains(parameterName))
                                {
                                    // SystemIndex is replaced by the counter only when the old
                                    // table has a SystemIndex column. Otherwise the default value
                                    // stays and the counter goes unused.
                                    if (parameterName == "SystemIndex")
                                    {
                                        parameter.Value = systemIndex;
                                    }
                                    else if (parameterName == "AssemblyVersion")
                                    {
                                        parameter.Value = currentAssemblyVersion;
                                    }
                                    else if (row.IsNull(parameterName))
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                    else if (parameter.DbType == DbType.Boolean)
                                    {
                                         parameter.Value = Convert.ToBoolean(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Decimal)
                                    {
                                        parameter.Value = Convert.ToDecimal(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Double)
                                    {
                                        parameter.Value = Convert.ToDouble(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int32)
                                    {
                                        parameter.Value = Convert.ToInt32(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int64)
                                    {
                                        parameter.Value = Convert.ToInt64(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.String)
                                    {
                                        parameter.Value = row[parameterName].ToString();
                                    }
                                    else
                                    {
                                        NLog.Log(global::NLog.LogLevel.Error, string.Format("MigrateSettings() Parameter {0} Type {1} not found for tblSystemSettings", parameterName, parameter.DbType), "Logs");
                                    }
                                }
                            }


                            newSystemSettings.Add(parameters);
                        }
                    }

                    #endregion system settings

                    #region market settings

                    // Market and global rows are copied by the same rules as instance and app
                    // rows, each on its own class's defaults.
                    var newTblMarketSettings = new List<List<SQLiteParameter>>();

                    // Skipped when tblMarketSettings was absent or empty, so no market table is
                    // created in the new file.
                    if (dtMarketSettings.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtMarketSettings.Rows)
                        {
                            var parameters = new MarketSettings().DefaultSystemParameters();
                            foreach (SQLiteParameter parameter in parameters)
                            {
                                string parameterName = parameter.ParameterName.Replace("@", "");

                                if (row.Table.Columns.Contains(parameterName))
                                {
                                    if (parameterName == "AssemblyVersion")
                                    {
                                        parameter.Value = currentAssemblyVersion;
                                    }
                                    else if (row.IsNull(parameterName))
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                    else if (parameter.DbType == DbType.Boolean)
                                    {
                                        parameter.Value = Convert.ToBoolean(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Decimal)
                                    {
                                        parameter.Value = Convert.ToDecimal(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Double)
                                    {
                                        parameter.Value = Convert.ToDouble(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int32)
                                    {
                                        parameter.Value = Convert.ToInt32(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int64)
                                    {
                                        parameter.Value = Convert.ToInt64(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.String)
                                    {
                                        parameter.Value = row[parameterName].ToString();
                                    }
                                    else
                                    {
                                        NLog.Log(global::NLog.LogLevel.Error, string.Format("MigrateSettings() Parameter {0} Type {1} not found for tblMarketSettings", parameterName, parameter.DbType), "Logs");
                                    }
                                }
                            }


                            newTblMarketSettings.Add(parameters);
                        }
                    }
                    #endregion market settings

                    #region global settings
                    var newTblGlobalSettings = new List<List<SQLiteParameter>>();

                    if (dtGlobalSettings.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtGlobalSettings.Rows)
                        {
                            var parameters = new GlobalSettings().DefaultSystemParameters();

                            foreach (SQLiteParameter parameter in parameters)
                            {
                                string parameterName = parameter.ParameterName.Replace("@", "");

                                if (row.Table.Columns.Contains(parameterName))
                                {
                                    if (parameterName == "AssemblyVersion")
                                    {
                                        parameter.Value = currentAssemblyVersion;
                                    }
                                    else if (row.IsNull(parameterName))
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                    else if (parameter.DbType == DbType.Boolean)
                                    {
                                        parameter.Value = Convert.ToBoolean(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Decimal)
                                    {
                                        parameter.Value = Convert.ToDecimal(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Double)
                                    {
                                        parameter.Value = Convert.ToDouble(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int32)
                                    {
                                        parameter.Value = Convert.ToInt32(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.Int64)
                                    {
                                        parameter.Value = Convert.ToInt64(row[parameterName]);
                                    }
                                    else if (parameter.DbType == DbType.String)
                                    {
                                        parameter.Value = row[parameterName].ToString();
                                    }
                                    else
                                    {
                                        NLog.Log(global::NLog.LogLevel.Error, string.Format("MigrateSettings() Parameter {0} Type {1} not found for tblGlobalSettings", parameterName, parameter.DbType), "Logs");
                                    }
                                }
                            }

                            newTblGlobalSettings.Add(parameters);
                        }
                    }

                    #endregion global settings

                    #region Backup Old Settings File

                    //Rename Current Settings File To Backup
                    string backupFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + " Settings Backup.db";
                    // The backup name is the local time to the second in yyyyMMddHHmmss form,
                    // followed by " Settings Backup.db", in the same db folder.
                    string backupFilePath = System.IO.Path.Combine(settingsFolderPath, backupFileName);

                    // From here on the old data exists only in the backup file. If a file with the
                    // backup name already exists, File.Move throws, the catch logs it, and the
                    // original file stays where it was.
                    File.Move(settingsFilePath, backupFilePath);

                    #endregion Backup Old Settings File

                    #region Insert New Settings

                    // Opening the old path after the move creates a new, empty database file.
                    try
                    {
                    using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                    {
                        conn.Open();

                        // Every table creation and insert into the new file shares this
                        // transaction.
                        using (var transaction = conn.BeginTransaction())
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
                            {
                                cmd.CommandType = System.Data.CommandType.Text;
                                // tblAppSettings is created first, so the new file has it whatever
                                // else follows.
                                cmd.ExecuteNonQuery();

                                #region instance settings

                                // A table is only created in the new file when old rows were found
                                // for it.
                                if (newInstances.Count > 0)
                                {
                                    var instanceSettings = new InstanceSettings();

                                    // The CREATE and INSERT text come from the instance settings
                                    // object, so the new table follows its current layout.
                                    cmd.CommandText = instanceSettings.sqlCreateTable;
                                    cmd.ExecuteNonQuery();

                                    foreach (List<SQLiteParameter> newParameters in newInstances)
                                    {
                                        cmd.CommandText = instanceSettings.sqlInsert;
                                        cmd.Parameters.AddRange(newParameters.ToArray());
                                        // Runs the instance insert once for each old row.
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                #endregion instances

                                #region app settings

                                if (newAppSettings.Count > 0)
                                {
                                    // The table already exists from the step above; IF NOT EXISTS
                                    // makes this run a no-op.
                                    cmd.CommandText = sqlCreateTable;
                                    cmd.ExecuteNonQuery();

                                    foreach (List<SQLiteParameter> newParameters in newAppSettings) 
                                    {
                                        cmd.CommandText = sqlInsert;
                                        cmd.Parameters.AddRange(newParameters.ToArray());
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                #endregion app settings

                                #region system settings

                                if (newSystemSettings.Count > 0)
                                {
                                    // System rows go in with the SystemIndex values renumbered
                                    // above.
                                    var systemSettings = new SystemSettings();

                                    cmd.CommandText = systemSettings.sqlCreateTable;
                                    cmd.ExecuteNonQuery();

                                    foreach (List<SQLiteParameter> newParameters in newSystemSettings)
                                    {
                                        cmd.CommandText = systemSettings.sqlInsert;
                                        cmd.Parameters.AddRange(newParameters.ToArray());
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                #endregion system settings

                                #region market settings

                                if (newTblMarketSettings.Count > 0)
                                {
                                    var marketSettings = new MarketSettings();

                                    // Market rows are written with the market settings object's
                                    // CREATE and INSERT text.
                                    cmd.CommandText = marketSettings.sqlCreateTable;
                                    cmd.ExecuteNonQuery();

                                    foreach (List<SQLiteParameter> newParameters in newTblMarketSettings)
                                    {
                                        cmd.CommandText = marketSettings.sqlInsert;
                                        cmd.Parameters.AddRange(newParameters.ToArray());
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                #endregion market settings

                                #region global settings

                                if (newTblGlobalSettings.Count > 0)
                                {
                                    var globalSettings = new GlobalSettings();

                                    // Global rows likewise use the global settings object's
                                    // statements.
                                    cmd.CommandText = globalSettings.sqlCreateTable;
                                    cmd.ExecuteNonQuery();

                                    foreach (List<SQLiteParameter> newParameters in newTblGlobalSettings)
                                    {
                                        cmd.CommandText = globalSettings.sqlInsert;
                                        cmd.Parameters.AddRange(newParameters.ToArray());
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                #endregion global settings

                            }

                            // All inserts into the new file commit together. An exception before
                            // this point leaves them uncommitted, and the catch below puts the old
                            // file back under the settings name.
                            transaction.Commit();
                        }
                    }
                    }
                    catch
                    {
                        // The new file is incomplete, so the old file is put back under its own name.
                        if (File.Exists(settingsFilePath))
                        {
                            // The partial new file is removed first, because File.Move throws when
                            // the target already exists.
                            File.Delete(settingsFilePath);
                        }
                        // The backup goes back under Settings.db still carrying the old version,
                        // so a later MigrateSettings call sees the difference and tries again.
                        File.Move(backupFilePath, settingsFilePath);
                        // Rethrown so that the outer catch logs the original exception.
                        throw;
                    }
                    #endregion Insert New Settings

                }

            }
            catch (Exception ex)
            {
                // The method then returns normally, whether the file was migrated, restored or
                // left as it was.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }

        }
        #endregion Migrate Settings
    }
}
