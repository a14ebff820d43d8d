/*
 * Handles the main form's menu, status-bar and settings-control events, and holds the program
 * entry point. A change on a stake-plan control is passed into the matching plan with import, then
 * profit/loss and the next stake are recalculated. Menu items save settings through
 * Utilities.writeProperties, export or import bets.txt, or build a debugging zip on a background
 * thread that hands its dialog work back to the UI thread. Handlers that touch files reset the
 * process current directory to cur_directory first, after the file dialog closes. Main installs
 * exception handlers before running the form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;
using BetBot;
using BetBot.Stake_Plans;
using CSharpAPI5.Utils;

namespace CSharpAPI5
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Keyed by plan name; each plan's settings controls are named "STAKE_PLAN_" + key +
        /// suffix, which stake_plans_Changed relies on to route changes.
        /// </summary>
        public static Dictionary<string, IStake_Plan> StakePlans;

        private int afterStart;
        public Form1.BotTitle bottitle;


        private Label L_AccountFunds;
        private Label L_AccountFundsAU;
        private CheckBox virtual_wallet;
        private Label accountFunds;
        private Label accountFundsAU;
   
        private ToolStripStatusLabel serverstatus;

        private void stake_plans_Changed(Object sender, EventArgs e)
        {
            // Lowercased so plan keys match regardless of case; because List.Contains is
            // case-sensitive, names in a plan's controls array must be lowercase to match.
            var name = (sender as Control).Name.ToLower();
            foreach (var item in StakePlans)
            {
              
                // A control named exactly like a plan only triggers a recalculation, with nothing
                // imported; continue then checks the remaining plans.
                if (item.Key.ToLower() == name)
                {
                    CalculatePL(null, null, null, null, null, null);
                    // Set to true after each recalculation in this handler.
                    lastPLCalculation = true;
                    CalculateNextStake(item.Key);
                    continue;
                }

                if (item.Value.controls != null)
                    if (new List<string>(item.Value.controls).Contains(name))
                    {
                        Utilities.SaveControlProperty((Control) sender);
                        // Stays empty for control types not listed below, and that empty value is
                        // still imported.
                        string val = "";
                        if (sender is CheckBox)
                        {
                            val = (sender as CheckBox).Checked ? "1" : "0";
                        }
                        else if (sender is ComboBox)
                        {
                            val = (sender as ComboBox).SelectedItem.ToString();
                        }
                        else if (sender is RadioButton)
                        {
                            val = (sender as RadioButton).Checked ? "1" : "0";
                        }
                        else if (sender is NumericUpDown)
                        {
                            // Always two decimals, formatted with the current culture.
                            val = (sender as NumericUpDown).Value.ToString("0.00");
                        }

                        // The setting key is "I" plus the control name after the plan prefix,
                        // uppercased; for key "Fixed" and control "STAKE_PLAN_Fixed_Amount", the
                        // lowercased name minus its first 16 characters is "_amount", giving
                        // "I_AMOUNT".
                        item.Value.import(new KeyValuePair<string, string>(
                                ("i" + name.Substring(("STAKE_PLAN_" + item.Key).Length)).ToUpper(),
                                val));
                        CalculatePL(null, null, null, null, null, null);
                        lastPLCalculation = true;
                        CalculateNextStake(item.Key);
                    }
            }
        }
        public event RestartOnTimeThreadDelegate RestartOnTimeThreadEvent;



        private void dbp_strategies_SelectedIndexChanged(Object sender, EventArgs e)
        {
            Load_DBP_Strategies();
        }
       
        
        /// <summary>
        /// The AU wallet labels are hidden in virtual mode and shown again only when betfair is
        /// true.
        /// </summary>
        private void virtual_wallet_CheckedChanged(Object sender, EventArgs e)
        {
            Utilities.SaveControlProperty((Control)sender);
            if (virtual_wallet.Checked)
            {
                L_AccountFunds.Text = "Virtual Wallet";
                L_AccountFundsAU.Visible = false;
                accountFundsAU.Visible = false;
            }
            else
            {
                L_AccountFunds.Text = "UK Wallet";
                if (betfair == true)
                {
                    L_AccountFundsAU.Visible = true;
                    accountFundsAU.Visible = true;
                }
            }

         }
        private void virtual_wallet_Click(object sender, EventArgs e)
        {
            // The dialog opens only when the saved VIRTUAL_WALLET property is "1".
            if (Utilities.GetProperty("VIRTUAL_WALLET") == "1")
            {
                frmVirtualWallet vw = new frmVirtualWallet();
                vw.ShowDialog();
            }

            if (virtual_wallet.Checked)
            {
                // GetValueOrDefault gives 0 when no initial virtual amount is set.
                account = virtual_wallet_init.GetValueOrDefault();
            }
            else
            {
                // In real mode the starting balance is the sum of both wallets, saved with GB
                // formatting and two decimals.
                initial_account = realaccount + realaccountAU;


                Utilities.writeProperties(new Dictionary<string, string>() { { "INITIAL_ACCOUNT", initial_account.Value.ToString("0.00", culture_GB) } }, true);
            }
            // Shown as placeholders until the balances are next refreshed.
            accountFunds.Text = "...";
            accountFundsAU.Text = "...";
        }
        private void minimizeToTrayOnlyToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            var d = new Dictionary<string, string>();
            d.Add("MINIMIZE_TRAY", (sender as ToolStripMenuItem).Checked ? "1" : "0");
            Utilities.writeProperties(d);
        }

        private void includeCommissionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Utilities.writeProperties(
                new Dictionary<string, string>()
                {
                    {"INCLUDE_COMMISSION", ((sender as ToolStripMenuItem).Checked ? "1" : "0")}
                });
            // Recalculated immediately so the displayed figures reflect the new commission
            // setting.
            CalculatePL(null, null, null, null, null, null);
        }

        private void serverstatus_Click(object sender, EventArgs e)
        {
            UpdateServerStatus(null, null);
        }




        private void toolStripStatusLabel1_Click(object sender, EventArgs e)
        {
            // The label's Tag holds the target passed to Process.Start; LinkVisited is then
            // cleared on serverstatus, not on the sender.
            Process.Start((sender as ToolStripStatusLabel).Tag.ToString());
            serverstatus.LinkVisited = false;
        }



        /// <summary>
        /// Appends "(n)" before the extension until no file exists; if "log.txt" and "log(1).txt"
        /// exist it returns "log(2).txt". Returns only the file name, without path.
        /// </summary>
        private string FindUniqueNameWithSuffix(string path, string orig, string origextention)
        {
            

            int x = 0;
            while (File.Exists(path + "\\" + orig + (x == 0 ? "" : "(" + x.ToString() + ")") + origextention))
                x++;
            return orig + (x == 0 ? "" : "(" + x.ToString() + ")") + origextention;
        }

        public void SaveDebbugingZip()
        {
            try
            {
                // Called from a worker thread, so it re-runs itself on the UI thread, which the
                // save dialog needs; the return stops the worker copy from going on.
                if (InvokeRequired)
                {
                    this.Invoke(new SaveDebbugingZipDelegate(SaveDebbugingZip));
                    return;
                }
                var save =
                    new SaveFileDialog()
                    {
                        Filter = "Zip files (*.zip)|*.zip",
                        DefaultExt = ".zip"
                    };

                if (save.ShowDialog() == DialogResult.OK)
                {
                    // The file dialog may change the current directory, so it is restored on both
                    // branches.
                    Directory.SetCurrentDirectory(cur_directory);
                    // Date stamp with four-digit year, two-digit month and day and no separators,
                    // matching the daily data, log, races and runners file names.
                    string sd = selected_date.Year.ToString("0000") + selected_date.Month.ToString("00") +
                                selected_date.Day.ToString("00");
                    string filePath = save.FileName;

                    string[] files = new string[] {
                        "properties.conf",
                        "data" + sd + ".txt",
                        "log" + sd + ".txt" ,
                        "bets.txt",
                        "races" + sd + ".txt",
                        "runners" + sd + ".txt",
                        "debug_" + Utilities.GetWeekNumber(Now()) + ".txt"
                        };

                    // Files that do not exist are left out without notice, so the zip may hold
                    // fewer than seven entries.
                    List<string> existingFiles = new List<string>();
                    foreach (string item in files)
                    {
                        if (File.Exists(cur_directory +"\\"+ item))
                            existingFiles.Add(item);
                    }


                    // Entries are read relative to cur_directory.
                    HelperZip.Create(filePath, cur_directory+"\\", existingFiles.ToArray());
                }
                else
                {
                    Directory.SetCurrentDirectory(cur_directory);
                }
            }
            catch (Exception exc)
            {
                Utilities.Exc(exc);
            }
        }

        private void createDebugginInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A background thread so it does not keep the process alive after the form closes.
            Thread t = new Thread(SaveDebbugingZip);
            t.IsBackground = true;
            t.Start();
        }

        private void l_ntpsync_Click(object sender, EventArgs e)
        {
            // NTP sync runs off the UI thread so the click returns at once.
            Thread t = new Thread(OnTimerNtpSynch);
            t.IsBackground = true;
            t.Start();
        }

        private void renameInstanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormRenameInstance fri = new FormRenameInstance() { SelectedInstance = this.SelectedInstance};
            // The instance and window title change only when the dialog returns OK.
            if (fri.ShowDialog(this) == DialogResult.OK)
            {
                this.SelectedInstance = fri.SelectedInstance;
                bottitle.InstanceName = this.SelectedInstance.Name;
                this.Text = bottitle.ToString();
            }
        }

        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var save =
                    new SaveFileDialog()
                    {
                        Filter = "Text files (*.txt)|*.txt",
                        DefaultExt = ".txt"
                    };
                if (save.ShowDialog() == DialogResult.OK)
                {
                    Directory.SetCurrentDirectory(cur_directory);
                    string filePath = save.FileName;
                    // If bets.txt is missing nothing is copied and no message is shown; an
                    // existing target is overwritten.
                    if (File.Exists(cur_directory + "\\" + "bets.txt"))
                    {
                        File.Copy(cur_directory + "\\" + "bets.txt", filePath, true);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("File cannot be saved. Please choose another path.", "Error");
            }

        }

        private void importToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var load =
                    new OpenFileDialog()
                    {
                        DefaultExt = ".txt",
                        Filter = "Text files (*.txt)|*.txt"

                    };
                if (load.ShowDialog() == DialogResult.OK)
                {
                    Directory.SetCurrentDirectory(cur_directory);
                    if (File.Exists(load.FileName))
                    {
                        // Replaces the current bets.txt, then reloads active races from it.
                        File.Copy(load.FileName, cur_directory + "\\" + "bets.txt", true);
                        ReadActiveRaces();
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("File cannot be loaded.", "Error");
            }

        }
        public int AfterStart
        {
            get { return afterStart; }
            set { afterStart = value; }
        }
        /// <summary>
        /// WinForms and its common dialogs need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // Catches exceptions from non-UI threads; Application.ThreadException below covers
                // the UI thread and must be attached before Application.Run.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                FileInfo file = new FileInfo(cur_directory);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.ThreadException += Application_ThreadException;
                Application.Run(new Form1());

            }
            catch (Exception exc)
            {
                // Shows the stack trace as the text and the message as the caption, then logs it.
                MessageBox.Show(exc.StackTrace, exc.Message);
                Utilities.Exc(exc);

            }
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            // ExceptionObject is typed object and may not be an Exception.
            if (ex == null) { MessageBox.Show("ExceptionObject is not an Exception"); return; }
            MessageBox.Show(ex.StackTrace, ex.Message);
            Utilities.Exc(ex);
        }



    }
}
