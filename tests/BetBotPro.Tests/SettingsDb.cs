using System;
using System.IO;
using BetBotPro.Models;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Tests that use Settings.db share one data folder and run one at a time; each takes its own
    /// instance name.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SettingsDb
    {
        public const string Name = "Settings.db";

        static SettingsDb()
        {
            BetBotProVersion.AppDataPath = Path.Combine(Path.GetTempPath(), "BetBotProTests" + Guid.NewGuid().ToString("N"));
        }

        public static string NewInstance() => Guid.NewGuid().ToString("N");
    }
}
