/*
 * Implements the main window's command handlers and the code that finishes market loading once the
 * market catalogue download reports that it is done. Most handlers pass straight through to Model,
 * SystemSettings or an injected UI action delegate. The ones that do real work are the file
 * dialogs for importing and exporting systems, selections, runners and results, and the manual
 * betting helpers that filter LiveDataSource down to active runners of the market selected in
 * EventDataSelectedItem. CSV selection import matches runner names against
 * Model.MarketCatalogueDict and writes the matches into Model.ManualSelectedRunnersDict. Failures
 * in the file handlers are logged through NLog instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using BetBotPro.Helpers;
using BetBotPro.Models;
using Betfair.ESASwagger.Model;
using BetBotPro.Models.Betfair.Methods;
using Microsoft.Win32;
using BetBotPro.Settings;
using BetBotPro.Views;
using NLog;

namespace BetBotPro.ViewModels
{
    public partial class MainViewModel : NotifyPropertyBase
    {
        #region All other methods 
        /// <summary>
        /// Receives catalogue progress text. Only the exact value "COMPLETE" finishes the load; any
        /// other text is progress and is shown in the status bar.
        /// </summary>
        private void OnMarketCatProgressChanged(object sender, string newValue)
        {
            if (newValue == "COMPLETE")
            {
                // On Betdaq the tree view, incomplete market data and quick-settings combo boxes
                // are built here, before the complete market data loads. Other exchanges skip
                // straight to LoadCompleteMarketData.
                if (mainExchange == Exchange.Betdaq) {
                    TreeView = Model.BuildTreeViewViewModel();
                    TreeView.FirstGeneration[0].IsExpanded = true;

                    // The bring-into-view callback is attached only once, so later rebuilds of the
                    // tree don't replace it.
                    if (TreeView.BringIntoViewAction == null)
                        TreeView.BringIntoViewAction = (path) => { BringIntoView(path); };

                    LoadIncompleteMarketData();
                    LoadQuickMarketSettingsComboBoxes();
                }                

                LoadCompleteMarketData();

                // A saved selection filter is reapplied before the load flag is raised. Without a
                // saved filter, the quick filter runs synchronously on the UI thread through the
                // dispatcher.
                if (MarketSettings.SaveMarketSelectionFilter) {
                    string marketFilter = MarketSettings.MarketSelectionFilter;
                    string result = ApplySavedFilterDelegate(marketFilter);
                    LoadVisibleMarketsOnCollectionChanged = true;
                }
                else {
                    dispatcher.Invoke((Action)(() => { MarketQuickFilterAction(); }));
                }

                // Notifies bindings that the market source and view have changed, because they
                // were replaced without going through their setters.
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketDataSource));
                OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.MarketDataView));
                StatusBar1 = "";
                
                // The timed-reset flag is cleared as soon as it is read, so a forced auto-load
                // happens once per reset. With a saved filter only the visible markets load;
                // otherwise LoadMarkets runs.
                if (MarketSettings.QuickMarketSettings.AutoLoad || forceAutoLoadFromTimedReset) {
                    forceAutoLoadFromTimedReset = false;
                    if (MarketSettings.SaveMarketSelectionFilter) {
                        //Only Load Visible
                        LoadVisibleMarkets();
                    } else {
                        //Load Any
                        LoadMarkets();
                    }                    
                }
                
                // StartToggle is set only after the markets have been queued, so starting follows
                // the reload.
                if (ApplicationSettings.StartAfterReload)
                    StartToggle = true;
            }
            else
            {
                StatusBar1 = newValue;
            }
        }
        #endregion

        #region Private Methods
        
        public string StatusBar1 {
            get { return statusBar1; }
            set {
                // Raises PropertyChanged only when the text actually changes, so repeated progress
                // values don't cause redundant UI updates.
                if (statusBar1 != value)
                {
                    statusBar1 = value;
                    OnPropertyChanged(PropertyOf<MainViewModel>.Resolve(x => x.StatusBar1));
                }
            }
        }

        private void DoUnhidePanesCommand(object obj)
        {
            UnhidePanesAction();
        }

        private void DoSelectPaneCommand(object obj)
        {
            SelectPaneAction("MarketTreeSettingsPane");
        }

        private void DoLoadMarketsCommand(object obj)
        {
            // Load unchecks every tree node before loading. The Insert command below calls
            // LoadMarkets without unchecking, so existing checks are kept.
            TreeView.UncheckAllNodes();
            LoadMarkets();
        }

        private void DoInsertMarketsCommand(object obj)
        {
            LoadMarkets();
        }

        private void DoClearMarketsCommand(object obj)
        {
            TreeView.UncheckAllNodes();
            // The flag is raised after every node has been unchecked, so it reflects the cleared
            // state.
            TreeViewNodeCheckedChange = true;
        }

        private void DoResetFiltersCommand(object obj)
        {
            MarketSettings.ResetFilters();
        }

        private void DoLoadVisibleMarketsCommand(object obj)
        {
            // Same difference from the Insert variant as above, but limited to the markets the
            // current filter leaves visible.
            TreeView.UncheckAllNodes();
            LoadVisibleMarkets();
        }

        private void DoInsertVisibleMarketsCommand(object obj)
        {            
            LoadVisibleMarkets();
        }

        private void DoResetMarketSelectionFilterCommand(object obj)
        {
            // The flag is set before the reset action runs, so it is already true while that
            // action executes.
            ResetFilterSkippedSoAbortOnCollectionChanged = true;
            ResetMarketSelectionFilterAction();
        }

        private void DoSaveSettingsCommand(object obj)
        {
            SystemSettings.Save();
        }

        private void DoExtraScenariosCommand(object obj)
        {
            ExtraScenariosWindow window1 = new ExtraScenariosWindow(this);
            window1.ShowDialog();
            // Settings are copied and saved only when the dialog closes with true; a cancelled or
            // closed dialog (null or false) changes nothing.
            if (window1.DialogResult.HasValue)
            {
                if (window1.DialogResult.Value)
                {
                    SystemSettings.CurrentControlSettings.ExtraScenariosFilter = window1.FilterXML;
                    SystemSettings.CurrentControlSettings.ExtraScenariosRecordsMin = window1.NumericUpDownSettingMin;
                    SystemSettings.CurrentControlSettings.ExtraScenariosRecordsMax = window1.NumericUpDownSettingMax;
                    SystemSettings.Save();
                }
            }
        }

        private void DoExtraScenarios2Command(object obj)
        {
            ExtraScenarios2Window window2 = new ExtraScenarios2Window(this, SystemSettings.CurrentControlSettings.ExtraScenarios2Filter, SystemSettings.CurrentControlSettings.ExtraScenarios2Name);
            window2.ShowDialog();
            // As with the first scenarios window, the filter and its name are saved only on a true
            // dialog result.
            if (window2.DialogResult.HasValue)
            {
                if (window2.DialogResult.Value)
                {
                    SystemSettings.CurrentControlSettings.ExtraScenarios2Filter = window2.Filter;
                    SystemSettings.CurrentControlSettings.ExtraScenarios2Name = window2.FilterName;
                    SystemSettings.Save();
                }
            }
        }

        private void DoResetAllCommand(object obj)
        {
            DisposeAndRetainUserAction(null);            
        }

        private void DoResetStartingBankCommand(object obj)
        {
            // The command parameter is cast directly, so it must be a string or null; any other
            // type throws InvalidCastException.
            Model.ResetStartingBank((string)obj, SystemSettings.CurrentControlSettings.SystemName);
        }
        #region MarketPropertyGrid
        /// <summary>
        /// Does nothing while Model.CycleSimLiveStateDict is null; otherwise it initialises cycle
        /// state for the currently selected system.
        /// </summary>
        private void DoCycleSimLive_InitializeCommand(object obj)
        {
            //initialize CycleSimLiveStateDict
            if (Model.CycleSimLiveStateDict != null)
            {
                string selectedSystem = SystemSettings.SelectedSystem;
                Model.InitializeCycleSimLive(selectedSystem);
            }
        }

        private void DoResetMarketPropertyGridItemCommand(object obj)
        {
        }
        #endregion
        private void DoAddSystem(object obj)
        {
            SystemSettings.AddSystem();
        }

        private void DoDeleteSystem(object obj)
        {
            SystemSettings.DeleteSystem();
        }

        private void DoResetSystem(object obj)
        {
            SystemSettings.ResetSystem();
        }

        private void DoCopySystem(object obj)
        {
            SystemSettings.CopySystem();
        }

        private void DoSaveLayoutCommand(object obj)
        {
            SaveLayoutAction();
        }

        private void DoLoadLayoutCommand(object obj)
        {
            LoadLayoutAction();
        }

        private void DoImportSystemCommand(object obj)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = "Select system to be imported";
                fileDialog.Filter = "BBP System (*.db)|*.db|All files (*.*)|*.*";
                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // (false) and null as no import.
                if (fileDialog.ShowDialog() == true)
                {
                    string filename = fileDialog.FileName;
                    SystemSettings.ImportSystem(filename, ImportSystemType.Import);
                }
            }
            catch (Exception ex)
            {
                // Import errors are only logged; the user gets no message from this handler.
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        private void DoExportSystemCommand(object obj)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
                // The suggested file name is the current system's name with a .db extension.
                saveFileDialog1.FileName = SystemSettings.CurrentControlSettings.SystemName + ".db"; // Default file name
                saveFileDialog1.Filter = "BBP System (*.db)|*.db|All files (*.*)|*.*"; // Filter files by extension
                bool? result = saveFileDialog1.ShowDialog();
                if (result == true)
                {
                    // Save document 
                    string filename = saveFileDialog1.FileName;
                    // The save dialog's default overwrite prompt has already been accepted, so any
                    // existing file is removed before ExportCurrentSystem writes a new one.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    SystemSettings.ExportCurrentSystem(filename);
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        private void DoResetLayoutCommand(object obj)
        {
            // The theme name is reset to "Dark" before the layout reset runs, so the reset layout
            // uses that theme.
            ApplicationSettings.CurrentThemeName = "Dark";
            ResetLayoutAction();
        }

        private void DoGetResultsCommand(object obj)
        {
            // Does nothing unless the end is on or after the start; equal values are allowed.
            if (OneOffResultsEnd >= OneOffResultsStart)
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog1.FileName = "ResultHistory.csv"; // Default file name
                saveFileDialog1.Filter = "Text files (*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.*"; // Filter files by extension
                bool? result = saveFileDialog1.ShowDialog();
                if (result == true)
                {
                    string filename = saveFileDialog1.FileName;
                    Model.OneOffResults(OneOffResultsStart, OneOffResultsEnd, filename);
                }
            }
        }

        private void DoAllMarketsActiveCommand(object obj)
        {
            // Convert.ToBoolean turns a null parameter into false and the strings "True"/"False"
            // into their values; other strings throw FormatException.
            bool boolValue = Convert.ToBoolean(obj);            
            foreach (EventData element in EventDataSource)
            {
                element.BettingActive = boolValue;
            }
        }

        private void DoManualBetSelectAllCommand(object obj)
        {
            if (EventDataSelectedItem != null)
            {
                bool boolValue = Convert.ToBoolean(obj);
                // Only active runners of the selected market are touched. Status is compared
                // against both "ACTIVE" and "Active" because the two status enums spell it
                // differently.
                var selectedMarketRunners = LiveDataSource.Where(item => EventDataSelectedItem.MarketId == item.MarketId &&
                                                                         (item.RunnerStatus == RunnerStatus.ACTIVE.ToString() || item.RunnerStatus == RunnerDefinition.StatusEnum.Active.ToString()))
                                                          .ToList();              
                
                foreach (LiveData element in selectedMarketRunners)
                {
                    element.ManualBet = boolValue;
                }
            }
        }

        private void DoPlaceManualBetsCommand(object obj)
        {
            if (EventDataSelectedItem == null)
                return;
            // A runner qualifies only if it belongs to the selected market, is active in either
            // spelling and has ManualBet set. With no qualifying runners, nothing is sent to
            // Model.
            var selectedRunners = LiveDataSource.Where(item => EventDataSelectedItem.MarketId == item.MarketId &&
                                                              (item.RunnerStatus == RunnerStatus.ACTIVE.ToString() || item.RunnerStatus == RunnerDefinition.StatusEnum.Active.ToString()) && 
                                                               item.ManualBet)
                                                .ToList();

            if (selectedRunners.Count > 0)
            {
                Model.PlaceManualBets(selectedRunners, ManualBetType, ManualBetPrice, ManualBetSize, ManualBetPersistence);
            }
        }

        private void DoExportSelectionsCsvCommand(object obj)
        {
            try
            {
                // Only the keys are read here, and only to check whether any selection exists;
                // with an empty dictionary no dialog is shown.
                var isCalled = Model.ManualSelectedRunnersDict.ToArray().Select(i => i.Key).ToArray();
                if (isCalled.Length != 0)
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog1.FileName = "ExportSelections.csv"; // Default file name
                    saveFileDialog1.Filter = "Text files (*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.*"; // Filter files by extension
                    bool? result = saveFileDialog1.ShowDialog();
                    if (result == true)
                    {
                        string filename = saveFileDialog1.FileName;
                        List<string> lines = new List<string>()
                        {
                            "\"Runner\",\"Selection\",\"MarketId\",\"SelectionId\"",
                        };
                        // The header line is written first, replacing any existing file; each
                        // selection is then appended as a quoted line of runner name, IsSelected,
                        // market id and selection id. This matches the layout ImportSelectionsCsv
                        // reads.
                        File.WriteAllLines(filename, lines);
                        File.AppendAllLines(filename, Model.ManualSelectedRunnersDict.ToArray()
                                                           .Select(o =>
                                                                string.Join(",",
                                                                    "\"" + o.Value.RunnerName + "\"",
                                                                    string.Format("\"{0}\"", o.Value.IsSelected),
                                                                    "\"" + o.Value.MarketId + "\"",
                                                                    string.Format("\"{0}\"", o.Value.SelectionId))
                                                           ));
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        private void DoImportSelectionsCsvCommand(object obj)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = "Select Csv file containing selections to import";
                fileDialog.Filter = "Text files (*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.*";
                if (fileDialog.ShowDialog() == true)
                {
                    string filename = fileDialog.FileName;
                    // The result is the number of market matches, not the number of lines. A
                    // runner name found in three markets adds three.
                    int result = ImportSelectionsCsv(filename);
                    messageService.ShowNotification(string.Format("Import Complete.{0}Imported {1} selections", Environment.NewLine, result), "Import Selections");
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
                // Any exception during import ends here and points the user to the export format
                // as a template.
                messageService.ShowNotification("Import Failed." + Environment.NewLine + "To view correct csv format, manually select runners," + Environment.NewLine + "and Export Selection to CSV.", "Import Selections");
            }
        }

        /// <summary>
        /// Accepts a local path or an address starting with "http" or "www". Reads every line and
        /// uses only the first comma-separated field as a runner name. Each name is matched
        /// case-insensitively against the import names of every catalogue market, and each match is
        /// added to the manual selection dictionary as selected.
        /// </summary>
        private int ImportSelectionsCsv(string filepath)
        {
            try
            {
                // A remote address is downloaded to importcsv.csv under the app data folder, and
                // the local copy is read instead. A failed download is only logged, and filepath
                // then keeps the original text when it is passed to File.OpenRead.
                if (filepath.StartsWith("http") || filepath.StartsWith("www"))
                {
                    string file = Path.Combine(BetBotProVersion.AppDataPath, "importcsv.csv");

                    using (var client = new WebClient())
                    {
                        client.DownloadFile(new Uri(filepath), file);
                        filepath = file;
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }

            int total = 0;
            using (StreamReader sr = new StreamReader(File.OpenRead(filepath)))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    // Quotes are stripped before splitting, so a line such as "\"3. Red
                    // Rum\",\"True\"" gives the fields 3. Red Rum and True.
                    string[] values = line.Replace("\"", "").Split(',');
                    string runnerName = values[0].ToLower().Trim();
                    // A dotted prefix is dropped by taking the second dot-separated part. "3. Red
                    // Rum" becomes "red rum"; with more dots, such as "a.b.c", only "b" is kept.
                    if (runnerName.Contains("."))
                    {
                        runnerName = values[0].Split(new string[] { "." }, StringSplitOptions.None)[1].ToLower().Trim();
                    }

                    // Betdaq markets store import names in RunnerNamesForImport, while other
                    // exchanges use Runners. Apart from that, both branches are the same.
                    if (mainExchange == Exchange.Betdaq)
                    {
                        var results = Model.MarketCatalogueDict.ToArray()
                                     .Where(x => x.Value.RunnerNamesForImport.Any(r => r.RunnerNameForImport.ToLower() == runnerName))
                                     .Select(x => x.Value)
                                     .ToList();

                        if (results.Count > 0)
                        {
                            foreach (var result in results)
                            {
                                // Several runners in one market can share the import name; only
                                // the first one is used for the selection.
                                var resultData = result.RunnerNamesForImport.Where(x => x.RunnerNameForImport.ToLower() == runnerName).ToList();
                                SelectionData selectionData = new SelectionData
                                {
                                    RunnerName = resultData.First().RunnerName,
                                    MarketId = result.MarketId,
                                    SelectionId = Convert.ToInt64(resultData.First().SelectionId),
                                    IsSelected = true,
                                };
                                // AddOrUpdate keyed by UniqueId means importing the same runner
                                // again overwrites the earlier entry instead of duplicating it,
                                // though total still counts it again.
                                Model.ManualSelectedRunnersDict.AddOrUpdate(selectionData.UniqueId, selectionData, (key, oldValue) => selectionData);
                                total++;
                            }

                            // The live grid is cleared after each line that matched at least one
                            // market. Lines with no match leave it untouched.
                            LiveDataSource.Clear();
                        }
                    }
                    else
                    {
                        var results = Model.MarketCatalogueDict.ToArray()
                                     .Where(x => x.Value.Runners.Any(r => r.RunnerNameForImport.ToLower() == runnerName))
                                     .Select(x => x.Value)
                                     .ToList();

                        if (results.Count > 0)
                        {
                            foreach (var result in results)
                            {
                                var resultData = result.Runners.Where(x => x.RunnerNameForImport.ToLower() == runnerName).ToList();
                                SelectionData selectionData = new SelectionData
                                {
                                    RunnerName = resultData.First().RunnerName,
                                    MarketId = result.MarketId,
                                    SelectionId = Convert.ToInt64(resultData.First().SelectionId),
                                    IsSelected = true,
                                };
                                Model.ManualSelectedRunnersDict.AddOrUpdate(selectionData.UniqueId, selectionData, (key, oldValue) => selectionData);
                                total++;
                            }

                            LiveDataSource.Clear();
                        }
                    }
                }
            }

            return total;
        }

        private void DoExportRunnersCsvCommand(object obj)
        {
            try
            {
                // A catalogue market is exported when its MarketId contains any loaded market id
                // as a substring, not only when the ids are equal.
                var loadedMarkets = EventDataSource.Select(x => x.MarketId).ToList();

                var marketCatalogueData = Model.MarketCatalogueDict.ToArray()
                                .Where(t2 => loadedMarkets.Any(t1 => t2.Value.MarketId.Contains(t1)))
                                .Select(x => x.Value)
                                .ToList();
                
                if (marketCatalogueData.Count > 0)
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog1.FileName = "ExportRunners.csv"; // Default file name
                    saveFileDialog1.Filter = "Text files (*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.*"; // Filter files by extension
                    bool? result = saveFileDialog1.ShowDialog();
                    if (result == true)
                    {
                        string filename = saveFileDialog1.FileName;
                        List<string> lines = new List<string>()
                        {
                            "\"Runner\",\"Selection\",\"MarketId\",\"SelectionId\"",
                        };
                        // The header uses the same columns as the selection export, but the
                        // Selection column is left empty. A user can fill it in and import the
                        // file again.
                        File.WriteAllLines(filename, lines);
                        foreach (MarketCatalogue mcDetails in marketCatalogueData)
                        {
                            foreach (RunnerDescription runner in mcDetails.Runners)
                            {
                                string line = string.Format("\"{0}\",\"\",\"{1}\",\"{2}\"",
                                                            runner.RunnerName,
                                                            mcDetails.MarketId, 
                                                            runner.SelectionId);
                                // Each runner is appended as its own write, after the header has
                                // replaced any existing file content.
                                File.AppendAllText(filename, line + Environment.NewLine);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        private void DoExportResultsTSMCommand(object obj)
        {
            try
            {
                // Takes every system's settings, not only the current one; each system gets its
                // own file.
                var isCalled = Model.SystemSettingsDict.ToArray().Select(x => x.Value).ToList();

                string initialDirectory = "Save Here";
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                // The dialog is used as a folder picker: CheckFileExists is off, and only the
                // directory of the returned name is used.
                dlg.CheckFileExists = false;
                dlg.CheckPathExists = true;
                // In the Filter, always have at least 1 character before the | symbol. Also,
                // the directory filter must always be last.
                dlg.Filter = "Directory | directory";
                // This fake filename is used ONLY to show your initial directory.
                dlg.FileName = initialDirectory; 

                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    var saveFolder = Path.GetDirectoryName(dlg.FileName);
                    // Files are named with today's date as yyyyMMdd, an underscore, the system
                    // display name and .TSM, after invalid characters are replaced.
                    var today = DateTime.Now.ToString("yyyyMMdd");

                    foreach (var item in isCalled)
                    {
                        string filename = MakeValidFileName(today + "_" + item.SystemDisplayName + ".TSM");

                        string fileLocation = Path.Combine(saveFolder, filename);

                        // The file is appended to, so exporting twice on the same day adds to the
                        // existing file. If BetResults is empty, no file is created.
                        for (int i = 0; i < item.StakingPlan.StakingProgress.BetResults.Count; i++)
                        {
                            // The first iteration writes only the header; results are written for
                            // indices from 1 onward.
                            if (i == 0)
                            {
                                File.AppendAllText(fileLocation, "Selection,Odds,WinLose" + Environment.NewLine);
                            }
                            else
                            {
                                foreach (ClearedOrderSummary order in item.StakingPlan.StakingProgress.BetResults[i].ClearedOrderSummaryList)
                                {
                                    // Only a negative profit counts as Lose, so a zero profit is
                                    // written as Win.
                                    string winLose = order.Profit < 0 ? "Lose" : "Win";

                                    // Each line carries the bet number, then the timestamp wrapped
                                    // in Spare1 tags, then the matched price and Win or Lose.
                                    string line = String.Format("{0}<Spare1>{1}</Spare1>,{2},{3}{4}",
                                        item.StakingPlan.StakingProgress.BetResults[i].BetNo, item.StakingPlan.StakingProgress.BetResults[i].Timestamp.ToString("dd/MM/yyyy HH:mm:ss"),
                                        order.PriceMatched, winLose, Environment.NewLine);

                                    File.AppendAllText(fileLocation, line);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }            
        }

        /// <summary>
        /// Replaces each run of characters that are not allowed in file names with one underscore,
        /// and a run of trailing dots (with any invalid characters before it) with one underscore.
        /// For example, "x_A:B.TSM" becomes "x_A_B.TSM" and "name..." becomes "name_".
        /// </summary>
        private static string MakeValidFileName(string name)
        {
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string invalidReStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);
            return Regex.Replace(name, invalidReStr, "_");
        }

        private void DoBetfairChargesCommand(object obj)
        {
      
            Process.Start(@"http://www.betfair.com/www/GBR/en/aboutUs/Betfair.Charges/");
        }


        private void DoBetfairStatusCommand(object obj)
        {
          
            Process.Start(@"https://status.developer.betfair.com/");
        }


        private void DoBetfairReadManualCommand(object obj)
        {
            Process.Start(@"https://www.vendor.example/support.html");
        }


        private void DoBetdaqChargesCommand(object obj)
        {
            
            Process.Start(@"http://betdaqtraders.com/calls-and-fees/");
        }


        private void DoBetdaqStatusCommand(object obj)
        {

        }


        private void DoBetdaqReadManualCommand(object obj)
        {
            Process.Start(@"http://www.vendor.example/manual/Vendor_Betdaq_Manual_v4.2.pdf");
        }

        private void DoWizardsGettingStartedCommand(object obj)
        {
            // Flips the stored flag, saves it at once and passes the new value to the UI action.
            bool curShow = !ApplicationSettings.WizardsGettingStarted;            
            ApplicationSettings.WizardsGettingStarted = curShow;
            ApplicationSettings.SaveSettings();
            WizardsGettingStartedAction(curShow);
        }

        private void DoDebugPackageCommand(object obj)
        {
            DebugPackageAction();
        }

        private void DoScreenCaptureCommand(object obj)
        {            
            ScreenCaptureAction();
        }

        private void DoOpenFolderLocationCommand(object obj)
        {
            // Opens the app data folder through the shell; if the folder does not exist, nothing
            // happens.
            if (Directory.Exists(BetBotProVersion.AppDataPath))
            {
                 Process.Start(new ProcessStartInfo()
                    {
                        FileName = BetBotProVersion.AppDataPath,
                        UseShellExecute = true,
                        Verb = "open"
                    });
            }
        }

        private void DoExcelExportCommand(object obj)
        {
            ExcelExportAction(true);
        }

        /// <summary>
        /// Prepares the manual bet panel from a clicked grid cell. Any side other than "Lay" is
        /// treated as Back. The price is taken from the best price on that side of the row, or 1.01
        /// when the row has none.
        /// </summary>
        public void SetupManualBetFromCellClick(string betSide, LiveData rowData)
        {
            if(betSide == "Lay")
            {
                ManualBetType = "Lay";
                if (rowData.Lay1Price.HasValue)
                {
                    ManualBetPrice = rowData.Lay1Price.Value;
                }
                else
                {
                    ManualBetPrice = 1.01;
                }
            }
            else
            {
                ManualBetType = "Back";
                if (rowData.Back1Price.HasValue)
                {
                    ManualBetPrice = rowData.Back1Price.Value;
                }
                else
                {
                    ManualBetPrice = 1.01;
                }
            }

            // Expands the panel so the prepared bet is visible.
            RadExpanderIsExpanded = true;

            // Every row in LiveDataSource is reset. Only rows whose SelectionId equals the clicked
            // row's id stay flagged, including rows with that id in other loaded markets.
            foreach (LiveData item in LiveDataSource)
            {
                if (item.SelectionId == rowData.SelectionId)
                {
                    item.ManualBet = true;
                }
                else
                {
                    item.ManualBet = false;
                }
            }
        }

        private void DoLogout(object obj)
        {
            ManualLogoutAction();
        }

        /// <summary>
        /// The shutdown runs before CloseAction in the same try block, so if starting it throws,
        /// the app stays open and only the error is logged.
        /// </summary>
        private void CloseApp(bool alsoShutdownPC)
        {
            try
            {
                //Shutdown PC
                if (alsoShutdownPC)
                {
                    ShutdownPC();
                }

                CloseAction();
            }
            catch (Exception ex)
            {
                NLog.Log(LogLevel.Error, ex, "Logs");
            }
        }

        private void ShutdownPC()
        {
            // Windows shutdown with -s -t 20 powers off the machine after a 20 second delay, which
            // leaves the app time to close first.
            Process.Start("shutdown.exe", "-s -t 20");
        }
        #endregion
    }
}
