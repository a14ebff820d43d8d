// Stand-in for AutoUpdater.NET, an outside library: NuGet does not serve it here. Written from its
// one caller, BetBotPro/Views/MainWindow.xaml.cs, with only the members it uses. Start reads the
// update XML (an <item> with <version>, <url> and optional <changelog>) in the background and raises
// CheckForUpdateEvent on the starting thread; ShowUpdateForm offers the new version in a small form
// whose Update button opens the download address.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; internal set; }

        internal Version CurrentVersion { get; set; }

        internal Version LatestVersion { get; set; }

        internal string DownloadURL { get; set; }

        internal string ChangelogURL { get; set; }
    }

    public static class AutoUpdater
    {
        private static string themeName;
        private static UpdateInfoEventArgs lastCheck;
        private static Version skippedVersion;

        /// <summary>
        /// Shows the update form with a Skip button; a skipped version is not offered again in this
        /// run.
        /// </summary>
        public static bool ShowSkipButton = true;

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        /// <summary>
        /// "Dark" gives the update form dark colours; any other name the system colours.
        /// </summary>
        public static void SetThemeName(string name)
        {
            themeName = name;
        }

        /// <summary>
        /// Reads the update XML at appCastUrl without blocking. The result goes to
        /// CheckForUpdateEvent; a failed read reports no update.
        /// </summary>
        public static void Start(string appCastUrl)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Version current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            Task.Run(() =>
            {
                UpdateInfoEventArgs args = new UpdateInfoEventArgs { CurrentVersion = current };
                try
                {
                    string xml;
                    using (WebClient client = new WebClient())
                    {
                        xml = client.DownloadString(appCastUrl);
                    }
                    XElement item = XDocument.Parse(xml).Root;
                    args.LatestVersion = Version.Parse(item.Element("version").Value.Trim());
                    args.DownloadURL = item.Element("url")?.Value.Trim();
                    args.ChangelogURL = item.Element("changelog")?.Value.Trim();
                    args.IsUpdateAvailable = args.LatestVersion > current && args.LatestVersion != skippedVersion && !string.IsNullOrEmpty(args.DownloadURL);
                }
                catch (Exception)
                {
                    args.IsUpdateAvailable = false;
                }
                lastCheck = args;
                if (context != null)
                {
                    context.Post(_ => CheckForUpdateEvent?.Invoke(args), null);
                }
                else
                {
                    CheckForUpdateEvent?.Invoke(args);
                }
            });
        }

        /// <summary>
        /// Offers the update found by the last Start. Update opens the download address; Skip,
        /// where shown, stops that version from being offered again in this run.
        /// </summary>
        public static void ShowUpdateForm()
        {
            UpdateInfoEventArgs args = lastCheck;
            if (args == null || !args.IsUpdateAvailable)
            {
                return;
            }
            using (Form form = new Form { Text = "Update available", Width = 420, Height = 170, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MaximizeBox = false, MinimizeBox = false })
            {
                Label message = new Label { Left = 12, Top = 12, Width = 380, Height = 60, Text = $"Version {args.LatestVersion} is available. You are using version {args.CurrentVersion}." + (string.IsNullOrEmpty(args.ChangelogURL) ? "" : $"\nChanges: {args.ChangelogURL}") };
                Button update = new Button { Text = "Update", Left = 12, Top = 90, DialogResult = DialogResult.OK };
                Button later = new Button { Text = "Later", Left = 100, Top = 90, DialogResult = DialogResult.Cancel };
                Button skip = new Button { Text = "Skip", Left = 188, Top = 90, DialogResult = DialogResult.Ignore, Visible = ShowSkipButton };
                form.Controls.AddRange(new Control[] { message, update, later, skip });
                form.AcceptButton = update;
                form.CancelButton = later;
                if (string.Equals(themeName, "Dark", StringComparison.OrdinalIgnoreCase))
                {
                    form.BackColor = Color.FromArgb(0x1E, 0x1E, 0x1E);
                    form.ForeColor = Color.White;
                    foreach (Button button in new[] { update, later, skip })
                    {
                        button.ForeColor = Color.Black;
                    }
                }
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    Process.Start(args.DownloadURL);
                }
                else if (result == DialogResult.Ignore)
                {
                    skippedVersion = args.LatestVersion;
                }
            }
        }
    }
}
