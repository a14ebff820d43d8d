using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CSharpAPI5;
using CSharpAPI5.Utils;
using Xunit;
using Xunit.Abstractions;

// The main window changes the working directory, the settings and the program's statics, which
// the other test classes share: the classes run one after another, the window's last.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("BetBot.Tests.WindowsLast", "BetBot.Tests")]

namespace BetBot.Tests
{
    /// <summary>
    /// Once a window is made, it and the bot answer the tasks' static events for the rest of the
    /// run, so the collections of the windows run after the others.
    /// </summary>
    public class WindowsLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.Contains("window") ? 1 : 0);
        }
    }

    /// <summary>
    /// Recorded days for the replay (RELIVE_DATA_DIR): two greyhound races at 14:00 and 14:20,
    /// whose favourite Trap 1 Dog A is laid at 3.20. The odds are recorded before the
    /// off, in running (when the replay bets), suspended and closed, and every 20 s between the
    /// races, so that a bet is settled before the next race.
    /// </summary>
    internal static class ReplayData
    {
        private static readonly string[] Runners = { "Trap 1 Dog A", "Trap 2 Dog B", "Trap 3 Dog C", "Trap 4 Dog D" };
        private static readonly double[] Lay = { 3.2, 3.8, 5.5, 7.0 };

        public static void Write(string directory, DateTime day, int market, string winner1, string winner2)
        {
            string date = day.ToString("yyyyMMdd");
            var races = new[] { Tuple.Create(market, day.AddHours(14), winner1), Tuple.Create(market + 1, day.AddHours(14).AddMinutes(20), winner2) };
            File.WriteAllLines(directory + "races" + date + ".txt", races.Select(r => string.Format(CultureInfo.InvariantCulture,
                "\"{0}\";\"Romford R{1}\";\"{2:dd/MM/yyyy HH:mm:ss}\";\" \";\"G\";\"UK\";\"1\"", r.Item1, r.Item1 - market + 1, r.Item2)));
            File.WriteAllLines(directory + "data" + date + ".txt", Enumerable.Repeat("recorded " + date, 8)
                .Concat(new[] { "marketId;winner" }).Concat(races.Select(r => r.Item1 + ";" + r.Item3)));
            var odds = new StringBuilder();
            foreach (var race in races)
            {
                foreach (int second in new[] { -150, -90, -60, -40, -20, 0, 5, 10, 15, 40, 180 }.Concat(race.Item1 == market ? Enumerable.Range(10, 48).Select(i => i * 20) : new int[0]))
                {
                    string status = second < 0 ? "A" : second < 40 ? "I" : second == 40 ? "S" : "C";
                    for (int i = 0; i < Runners.Length; i++)
                    {
                        odds.AppendFormat(CultureInfo.InvariantCulture, "{0:dd/MM/yyyy HH:mm:ss}\t{1}\t{1}{2}\t{3:0.00}\t{4:0.00}\t{5}\t{6}\t50.00\t40.00\n",
                            race.Item2.AddSeconds(second), race.Item1, i + 1, Lay[i] - 0.1, Lay[i], status, Runners[i]);
                    }
                }
            }
            File.WriteAllText(directory + "odds" + date + ".txt", odds.ToString());
        }
    }

    /// <summary>
    /// The main window on a working directory of its own (properties.conf written by the
    /// subclass), run by its own thread as the program runs it, from a fresh program's state: not
    /// signed in, the default settings.
    /// </summary>
    public abstract class Window : IDisposable
    {
        public readonly string Directory = Path.Combine(Path.GetTempPath(), "betbot-window-" + Guid.NewGuid().ToString("N")) + "/";
        public Form1 Form;

        protected Window()
        {
            System.IO.Directory.CreateDirectory(Directory);
            // The window's timers wait on it from pool threads; Mono adds pool threads slowly.
            ThreadPool.SetMinThreads(64, 64);
            // With no sound device, Mono's sounds never end and each spins a core for the rest of
            // the run (the window sounds a market's opening): ALSA plays to a null device instead.
            File.WriteAllText(Directory + "null-sound.conf", "pcm.!default { type null }\n");
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Directory + "null-sound.conf");
            Settings1.Default.Reload();
            Settings1.Default.EXCHANGE = "BETFAIR";
            Settings1.Default.BET_TYPE = "L";
            CSharpAPI5.Utils.LoginTask.username = null;
        }

        /// <summary>
        /// The windows' thread: WinForms under Mono runs the windows of one thread only, so every
        /// window of the run is made and run by this one.
        /// </summary>
        private static Control windows;

        /// <summary>
        /// Makes and shows the window, its start (Form1_Load) included.
        /// </summary>
        protected void Open()
        {
            Form1.cur_directory = Directory;
            // The bot keeps the first window it saw; this one is the program's window now.
            typeof(Bot).GetField("mForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (windows == null)
            {
                var made = new ManualResetEventSlim();
                var thread = new Thread(() =>
                {
                    windows = new Control();
                    _ = windows.Handle;
                    made.Set();
                    Application.Run();
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                made.Wait();
            }
            Form = (Form1)windows.Invoke(new Func<Form1>(() =>
            {
                var form = new Form1();
                form.Show();
                return form;
            }));
        }

        /// <summary>
        /// Runs on the window's thread.
        /// </summary>
        public T Do<T>(Func<T> action) => (T)Form.Invoke(action);

        public T Find<T>(string name) where T : Control => Do(() => (T)Form.Controls.Find(name, true).Single());

        /// <summary>
        /// A press on a cell's content, as the grid raises it for a mouse click there.
        /// </summary>
        public static bool ContentClick(DataGridView grid, DataGridViewCell cell)
        {
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex) });
            return true;
        }

        public void Click(string button) => Do(() => { ((Button)Form.Controls.Find(button, true).Single()).PerformClick(); return true; });

        /// <summary>
        /// Runs action on the window's thread while a timer there answers the dialog of that title
        /// once it is shown.
        /// </summary>
        public void Answering(string title, Action<Form> answer, Action action) => Do(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (dialog == null) return;
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
            action();
            timer.Dispose();
            return true;
        });

        /// <summary>
        /// Chooses a plan in the Stake plan list with its tab shown, as a user does.
        /// </summary>
        public void ChooseStakePlan(string name) => Do(() =>
        {
            Find<TabControl>("tabControl1").SelectedTab = Find<TabPage>("tabPage3");
            Find<ComboBox>("C_Stake_Plans").SelectedItem = name;
            return true;
        });

        public static bool WaitFor(Func<bool> done, int minutes = 1)
        {
            for (DateTime end = DateTime.Now.AddMinutes(minutes); !done(); Thread.Sleep(50))
            {
                if (DateTime.Now > end)
                    return false;
            }
            return true;
        }

        public virtual void Dispose()
        {
            // Closing the window would end the process: its timers and loop are stopped instead.
            foreach (FieldInfo timer in typeof(Form1).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(System.Timers.Timer)))
                ((System.Timers.Timer)timer.GetValue(Form))?.Dispose();
            Form1.thread = null;
            Bot.Stop();
        }
    }

    /// <summary>
    /// The main window in replay (RELIVE=1) with two recorded days; its start replays the two
    /// scenarios of scenarios.txt, laying 2.00 and 4.00.
    /// </summary>
    public sealed class BetBotWindow : Window
    {
        public BetBotWindow()
        {
            string data = Directory + "relive/";
            System.IO.Directory.CreateDirectory(data);
            ReplayData.Write(data, new DateTime(2024, 1, 10), 1001, "Trap 2 Dog B", "Trap 1 Dog A");
            ReplayData.Write(data, new DateTime(2024, 1, 11), 1101, "Trap 1 Dog A", "Trap 1 Dog A");
            string properties = "RELIVE\t1\nRELIVE_DATA_DIR\t" + data + "\nMARKET\tG\nSIMULATION_MODE\t1\nSTAKE_PLAN_TYPE\tSTAKE_FIXED\nBET_TYPE\tL\nMAXIMUM_LOSS\t200.00\n";
            File.WriteAllText(Directory + "properties.conf", properties + "INITIAL_STAKE\t2.00\n");
            File.WriteAllText(Directory + "stake2.conf", properties + "INITIAL_STAKE\t2.00\n");
            File.WriteAllText(Directory + "stake4.conf", properties + "INITIAL_STAKE\t4.00\n");
            File.WriteAllText(Directory + "scenarios.txt", "stake2.conf\nstake4.conf\n");
            // The second scenario's results list day one already.
            File.WriteAllText(Directory + "stake4.conf.res", "stake4.conf\tstake4.conf:20240110\t-4.80\n");
            Open();
        }

        /// <summary>
        /// Loads a recorded day from the date chooser with an empty log, selects all its races,
        /// presses Start and waits until the bot has stopped at the end of the day or at a limit
        /// and its bets are settled.
        /// </summary>
        public string[] Replay(DateTime day)
        {
            string log = Directory + "log" + day.ToString("yyyyMMdd") + ".txt";
            File.Delete(log);
            Do(() =>
            {
                var dates = (ComboBox)Form.Controls.Find("datechooser", true).Single();
                dates.SelectedIndex = 0;
                dates.SelectedItem = day.ToString("D", Form1.culture_GB);
                return true;
            });
            Click("selectAll");
            Click("StartButton");
            Assert.True(WaitFor(() => !Bot.started));
            WaitFor(() => Form1.unsettled == 0 && File.ReadAllText(log).Contains("pl\t"));
            Thread.Sleep(2000);
            return File.ReadAllLines(log);
        }
    }

    [CollectionDefinition("BetBot window")]
    public class BetBotWindowCollection : ICollectionFixture<BetBotWindow>
    {
    }

    [Collection("BetBot window")]
    public class BetBotWindowTests
    {
        private readonly BetBotWindow window;

        public BetBotWindowTests(BetBotWindow window)
        {
            this.window = window;
            Settings1.Default.INITIAL_STAKE = "2.00";
            Settings1.Default.MAXIMUM_LOSS = "200.00";
        }

        [Fact]
        public void TheControlsAreWhereTheCodeLooksForThem()
        {
            Assert.IsType<DataGridView>(window.Do(() => window.Form.Controls["mainGrid"]));
            // A plan's controls are the window's, or its own when it is a control itself.
            foreach (var plan in Form1.StakePlans.Values.Where(p => p.controls != null))
                Assert.All(plan.controls, name => Assert.Single(window.Do(() => ((plan as Control) ?? window.Form).Controls.Find(name, true))));
            Assert.Equal(new[] { "selectionId", "marketId", "selectionName", "bf_back", "bf_lay", "bq_back", "bq_lay", "check" },
                window.Do(() => window.Find<DataGridView>("selectionsGrid").Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray()));
        }

        /// <summary>
        /// Form1_Load replayed both recorded days for a scenario of scenarios.txt with its stake:
        /// day one wins 2.00 per unit and loses 4.40, day two loses both races.
        /// </summary>
        [Fact]
        public void TheStartReplaysEachScenarioOverTheRecordedDays()
        {
            Assert.Equal(new[] { "stake2.conf\tstake2.conf:20240110\t-2.40", "stake2.conf\tstake2.conf:20240111\t-8.80" }, File.ReadAllLines(window.Directory + "stake2.conf.res"));
        }

        /// <summary>
        /// The start reads the results file of a scenario that has one, and adds to it the days
        /// it did not list.
        /// </summary>
        [Fact]
        public void TheStartAddsToAScenariosResultsTheDaysTheyDoNotListYet()
        {
            Assert.Equal(new[] { "stake4.conf\tstake4.conf:20240110\t-4.80", "stake4.conf\tstake4.conf:20240111\t-17.60" }, File.ReadAllLines(window.Directory + "stake4.conf.res"));
        }

        [Fact]
        public void LoadStrategyBringsTheStrategysValuesIntoTheSettingsAndThePanel()
        {
            string strategy = window.Directory + "stake.strategy";
            File.WriteAllText(strategy, "INITIAL_STAKE\t2.50\nCONS_WINNERS\t7\n");
            var load = window.Do(() => window.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Single(m => m.Name == "loadToolStripMenuItem"));
            try
            {
                IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
                // The file name is typed into the dialog's one editable box, and Open pressed.
                window.Answering("Open", dialog =>
                {
                    All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = strategy;
                    All(dialog).OfType<Button>().Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
                }, load.PerformClick);

                Assert.Equal("2.50", Settings1.Default.INITIAL_STAKE);
                Assert.Equal("2.50", window.Do(() => window.Find<ComboBox>("C_INITIAL_STAKE").SelectedItem));
                Assert.Equal("7", window.Do(() => window.Find<ComboBox>("CONS_WINNERS").SelectedItem));
            }
            finally
            {
                window.Do(() => window.Find<ComboBox>("CONS_WINNERS").SelectedItem = "5");
            }
        }

        [Fact]
        public void Lay14AndLay88CanBeChosenAndShowTheirSettings()
        {
            try
            {
                window.ChooseStakePlan("Lay 1-4");
                Assert.Equal("LAY14", Utilities.GetProperty("STAKE_PLAN_TYPE"));
                Assert.True(window.Do(() => window.Find<ComboBox>("C_INITIAL_STAKE").Visible));

                window.ChooseStakePlan("Lay88");
                Assert.Equal("LAY88", Utilities.GetProperty("STAKE_PLAN_TYPE"));
                Assert.True(window.Do(() => window.Find<ComboBox>("stake_plan_lay88_perc").Visible));
                Assert.Equal("% of loss:", window.Do(() => window.Find<Label>("stake_plan_lay88_l_stake_percentage").Text));
            }
            finally
            {
                window.ChooseStakePlan("Fixed stake");
            }
        }

        /// <summary>
        /// With no sequence saved, each step multiplies the plan's own initial stake by 1.
        /// </summary>
        [Fact]
        public void CustomMultiplierShowsItsInitialStakeAndStakesIt()
        {
            try
            {
                window.ChooseStakePlan("Custom Multiplier");
                var initial = window.Do(() => (NumericUpDown)((Control)Form1.StakePlans["CUSTOMMULTIPLIER"]).Controls["stake_plan_custommultiplier_initialstake"]);
                Assert.True(window.Do(() => initial.Visible));

                window.Do(() => initial.Value = 3);

                Assert.Equal("£3.00", window.Do(() => window.Find<Label>("NEXT_STAKE").Text));
            }
            finally
            {
                window.ChooseStakePlan("Fixed stake");
            }
        }

        [Fact]
        public void ResetLeavesTheChosenDayWithEachStakePlanListedOnce()
        {
            string day = new DateTime(2024, 1, 10).ToString("D", Form1.culture_GB);
            window.Do(() => window.Find<ComboBox>("datechooser").SelectedItem = day);
            string[] plans = window.Do(() => window.Find<ComboBox>("C_Stake_Plans").Items.Cast<string>().ToArray());

            window.Answering("Confirm Bot Reset", dialog => dialog.DialogResult = DialogResult.Yes, () => window.Click("resetButton"));

            Assert.Equal(plans, window.Do(() => window.Find<ComboBox>("C_Stake_Plans").Items.Cast<string>().ToArray()));
            Assert.Equal(day, window.Do(() => window.Find<ComboBox>("datechooser").SelectedItem));
            Assert.Equal(new DateTime(2024, 1, 10), Form1.selected_date);
        }

        [Fact]
        public void StartReplaysADayOfSimulatedBetsThatAreSettledIntoTheWallet()
        {
            string[] log = window.Replay(new DateTime(2024, 1, 10));

            Assert.Equal(new[] { "Place\t1001\tSIM\t10011\t3.20\t2.00\tL\tM", "Place\t1002\tSIM\t10021\t3.20\t2.00\tL\tM" }, log.Where(l => l.StartsWith("Place")));
            Assert.Equal(new[] { "pl\t1001\t2.00\t2.00", "pl\t1002\t-4.40\t-2.40" }, log.Where(l => l.StartsWith("pl\t")));
            Assert.Equal(-2.4, Form1.bot_wallet, 2);
            Assert.Equal("Stopped", window.Do(() => window.Find<Label>("STATUS").Text));
        }

        [Fact]
        public void TheBotStopsAtTheMaximumLoss()
        {
            Settings1.Default.MAXIMUM_LOSS = "4.00";

            string[] log = window.Replay(new DateTime(2024, 1, 11));

            Assert.Equal(new[] { "Place\t1101\tSIM\t11011\t3.20\t2.00\tL\tM" }, log.Where(l => l.StartsWith("Place")));
            Assert.Equal(-4.4, Form1.bot_wallet, 2);
            Assert.True(Form1.rl_time < new DateTime(2024, 1, 11, 14, 23, 0));
        }
    }
}
