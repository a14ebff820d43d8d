/*
 * Checks that system settings persist per settings database instance: saving, adding, copying and
 * deleting systems changes what a new SystemSettings over the same instance loads, and an unknown
 * staking plan name is tolerated.
 */
using System.Linq;
using BetBotPro.Models;
using BetBotPro.Settings;
using Xunit;

namespace BetBotPro.Tests
{
    /// <summary>
    /// Being in the SettingsDb collection keeps xUnit from running these tests in parallel with the
    /// others that share it.
    /// </summary>
    [Collection(SettingsDb.Name)]
    public class SystemSettingsTests
    {
        [Fact]
        public void SystemsAddedCopiedAndDeletedAreWhatTheNextStartLoads()
        {
            var instance = SettingsDb.NewInstance();
            var systems = new SystemSettings(Exchange.Betfair, 1000, instance);
            systems.CurrentControlSettings.SystemNotes = "Greyhounds";
            systems.CurrentControlSettings.FixedStake = 5;
            // Saving here persists the notes and stake, which the assertions expect both surviving
            // systems to carry.
            systems.Save();

            systems.AddSystem();
            systems.SelectedSystem = "System1";
            systems.CopySystem();
            systems.SelectedSystem = "System2";
            // The expected names show the copy became System3, so deleting System2 leaves System1
            // and System3.
            systems.DeleteSystem();

            var loaded = new SystemSettings(Exchange.Betfair, 1000, instance).SystemControlSettings;
            Assert.Equal(new[] { "System1", "System3" }, loaded.Select(s => s.SystemName));
            Assert.Equal(new[] { "Greyhounds", "Greyhounds - Copy" }, loaded.Select(s => s.SystemNotes));
            Assert.All(loaded, s => Assert.Equal(5, s.FixedStake));
            // A separate new instance still loads a single system, so the changes above stayed
            // with their own instance.
            Assert.Single(new SystemSettings(Exchange.Betfair, 1000, SettingsDb.NewInstance()).SystemControlSettings);
        }

        [Fact]
        public void AnUnknownStakingPlanLeavesTheSystemWithoutAPlanAndItsSettingsStillChange()
        {
            var system = new ControlSettings(Exchange.Betfair, 1000, SettingsDb.NewInstance());
            // The unknown plan is set before the stake, so the stake assertion shows a failed
            // lookup does not block later settings.
            system.StakingPlanSelected = "NoSuchPlan";
            system.FixedStake = 5;

            Assert.Null(system.StakingPlan);
            Assert.Equal(5, system.FixedStake);
        }
    }
}
