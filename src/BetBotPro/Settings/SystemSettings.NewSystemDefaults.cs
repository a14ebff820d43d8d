/*
 * Builds the default settings object for a newly added system in this SystemSettings partial
 * class. GetNewDefaultControlSettings creates a ControlSettings from this class's exchange,
 * totalBalance and instanceName, numbers and names it from GetNextSystemIndex, then fills in
 * market filters, the parameters of every staking plan, selection options and the cycle
 * simulator/live counters. Where the object has no callbacks yet, it wires them back to this
 * SystemSettings instance for wallet updates, saving, resetting the starting bank and resetting
 * stop-condition alerts. Last, it builds the two CycleSimLiveSettings entries and routes their
 * change events to OnCycleSimLiveSettings_PropertyChanged. The method does not call Save itself or
 * add the result to any collection; the caller decides what to do with the returned object.
 */
using System;
using Microsoft.Win32;
using BetBotPro.Helpers;
using Newtonsoft.Json;
using BetBotPro.Models;
using System.Windows.Threading;
using Newtonsoft.Json.Converters;

namespace BetBotPro.Settings
{
    /* This class contains the settings for the ControlSystem, namely all settings that have been applied using the left side control panel excluding those saved to individual control configs
     */
    public partial class SystemSettings : BetBotPro.Helpers.NotifyPropertyBase
    {
        private ControlSettings GetNewDefaultControlSettings()
        {
            // The constructor receives this instance's exchange, balance and instance name; any
            // property it also sets is overwritten by the assignments below, so the values in this
            // method are the ones a new system starts with.
            var controlSettings = new ControlSettings(exchange, totalBalance, instanceName);

            controlSettings.SystemIndex = GetNextSystemIndex();
            // The name is built only from the index, so index 3 gives "System3"; distinct names
            // depend entirely on GetNextSystemIndex returning distinct numbers.
            controlSettings.SystemName = String.Format("System{0}", controlSettings.SystemIndex);
            controlSettings.SystemNotes = "";
            controlSettings.SystemActive = true;

            controlSettings.BetType = "Back";

            // Start is 60 and end is 0 for the chosen time option, so the start value is the
            // larger of the pair; no unit is set here.
            controlSettings.BetTimeOption = "OfficialOff / StartTime";
            controlSettings.BetTimeStart = 60;
            controlSettings.BetTimeEnd = 0;

            // Each minimum is set at or below its maximum: odds 2 to 4, percent money 1 to 100,
            // runners 5 to 20, bets 0 to 2 and place winners 1 to 5. Keep that order when changing
            // any one of them.
            controlSettings.MinOdds = 2;
            controlSettings.MaxOdds = 4;

            controlSettings.MinPercentMoney = 1;
            controlSettings.MaxPercentMoney = 100;

            controlSettings.FixedPriceBetEnabled = false;
            // The fixed price keeps a value of 2 while the flag above is off, so switching the
            // flag on alone is enough to use it.
            controlSettings.FixedPriceBet = 2;

            controlSettings.MinRunners = 5;
            controlSettings.MaxRunners = 20;

            controlSettings.MaxBackLayPriceRatio = 100;

            controlSettings.MaxStakeLiability = 100;

            controlSettings.MinNumberofBets = 0;
            controlSettings.MaxNumberOfBets = 2;

            controlSettings.MinAmountMatched = 1000;
            controlSettings.MaxBackBook = 500;
            controlSettings.MinLayBook = 10;

            controlSettings.MinPlaceWinners = 1;
            controlSettings.MaxPlaceWinners = 5;

            // Loss and profit amounts both start at 100, while winners are capped far higher than
            // losers (500 against 2), both in total and consecutively below.
            controlSettings.LossAmount = 100;
            controlSettings.ProfitAmount = 100;
            controlSettings.MaxLosers = 2;
            controlSettings.MaxWinners = 500;

            controlSettings.ConsecutiveLosers = 2;
            controlSettings.ConsecutiveWinners = 500;

            controlSettings.TrailingStop = false;

            controlSettings.BankIncrease = 0;
            controlSettings.BankPercIncrease = 100;

            controlSettings.BetonBSP = false;

            controlSettings.UnsettledBetsAllowed = 0;
            // This starts at -1 while UnsettledBetsAllowed starts at 0; the two defaults differ,
            // so change them separately.
            controlSettings.UnsettledBetsAnySystem = -1;

            controlSettings.TickOffset = 0;

            controlSettings.SkipReserves = false;

            controlSettings.PriceBasis = "Back";

            controlSettings.KeepInplay = false;

            controlSettings.IncludeCommission = true;

            controlSettings.UseResultsProfitLoss = false;

            controlSettings.VirtualWalletAmount = 0;
            controlSettings.PersistStaking = false;

            controlSettings.OutputBetCalcs = true;

            // defaults staking plans
            controlSettings.FixedStake = 1;
            // Every staking plan gets its own parameters even though StakingPlanSelected at the
            // end picks just one, so a plan chosen later already has values filled in.
            controlSettings.PercBankStake_PercBank = 2;
            controlSettings.PercBankStake_AdjustUpwardOnly = false;
            controlSettings.RecoveryStake_InitialStake = 1;
            controlSettings.RecoveryStake_Recovery = 0;
            controlSettings.RecoveryStake_Cycles = 3;
            // The recovery-style plans share the pattern of initial stake 1, recovery 0, 3 cycles
            // and the action "Reset"; the loss-pot plan differs and uses "Stop".
            controlSettings.RecoveryStake_Action = "Reset";
            controlSettings.RecoveryStake2_InitialStake = 1;
            controlSettings.RecoveryStake2_Recovery = 0;
            controlSettings.RecoveryStake2_Cycles = 3;
            controlSettings.RecoveryStake2_Action = "Reset";
            controlSettings.RecoveryStake2_BetsPerCycle = 3;
            controlSettings.FixedLiabilityStake_Stake = 1;
            controlSettings.FixedLiabilityStake_Recovery = 0;
            controlSettings.FixedLiabilityStake_Cycles = 3;
            controlSettings.FixedLiabilityStake_Action = "Reset";
            controlSettings.TargetLiabilityStake_Stake = 1;
            controlSettings.PercBankLiabilityStake_PercStake = 2;
            controlSettings.LossPotRecoveryStake_InitialStake = 1;
            controlSettings.LossPotRecoveryStake_Recovery = 0;
            controlSettings.LossPotRecoveryStake_Cycles = 3;
            controlSettings.LossPotRecoveryStake_Action = "Stop";
            controlSettings.LossPotRecoveryStake_MaxLiability = 20;
            controlSettings.FibonacciSequenceStake_InitialStake = 1;
            controlSettings.FibonacciSequenceStake_Cycles = 3;
            controlSettings.FibonacciSequenceStake_Action = "Reset";
            controlSettings.FibonacciSequenceStake_RevertAfterWin = false;
            // The four odds bands follow on from one another (1.01–3.59, 3.6–7.49, 7.5–11,
            // 11.01–15), and the bank percentage falls from band to band: 1, 0.6, 0.4, 0.2. Each
            // band's low value sits just above the previous band's high value, so editing one edge
            // means checking its neighbour.
            controlSettings.RensatixStakingPlan_Band1LowOdds = 1.01;
            controlSettings.RensatixStakingPlan_Band1HighOdds = 3.59;
            controlSettings.RensatixStakingPlan_Band1PercBank = 1;
            controlSettings.RensatixStakingPlan_Band2LowOdds = 3.6;
            controlSettings.RensatixStakingPlan_Band2HighOdds = 7.49;
            controlSettings.RensatixStakingPlan_Band2PercBank = 0.6;
            controlSettings.RensatixStakingPlan_Band3LowOdds = 7.5;
            controlSettings.RensatixStakingPlan_Band3HighOdds = 11;
            controlSettings.RensatixStakingPlan_Band3PercBank = 0.4;
            controlSettings.RensatixStakingPlan_Band4LowOdds = 11.01;
            controlSettings.RensatixStakingPlan_Band4HighOdds = 15;
            controlSettings.RensatixStakingPlan_Band4PercBank = 0.2;
            controlSettings.Lay1to4StakingPlan_Stake = 1;
            controlSettings.Lay88StakingPlan_Stake = 1;
            controlSettings.Lay88StakingPlan_StakePerc = 20;
            controlSettings.TargetProfitStakingPlan_InitialStake = 1;
            controlSettings.TargetProfitStakingPlan_Recovery = 0;
            controlSettings.TargetProfitStakingPlan_Cycles = 3;
            controlSettings.TargetProfitStakingPlan_Action = "Reset";
            controlSettings.TargetProfitStakingPlan_BetsPerCycle = 1;
            controlSettings.DAlembertStakingPlan_InitialStake = 1;
            controlSettings.DAlembertStakingPlan_ResetLimit = 10;
            controlSettings.ProfitPerRaceStakingPlan_InitialStake = 1;
            controlSettings.RetirementStakingPlan_PercStake = 2;
            controlSettings.RetirementStakingPlan_AvgOdds = 4;
            controlSettings.RetirementStakingPlan_AdjustUpwardsOnly = false;
            controlSettings.AccumulatorStake_InitialStake = 1;
            controlSettings.AccumulatorStake_WinnerBets = 3;
            controlSettings.AccumulatorStake_MinimumOdds = 5;
            controlSettings.AccumulatorStake_AdjustLastWinnerBet = false;
            controlSettings.AccumulatorStake_ProfitOnly = false;
            controlSettings.CustomMultiplier_InitialStake = 1;
            // The sequence text starts empty, and likewise ConsecutiveWinsSequence below; only the
            // initial stakes get numeric values.
            controlSettings.CustomMultiplierSequence = "";
            controlSettings.Fibonacci15StepStake_InitialStake = 1;
            controlSettings.Fibonacci15StepStake_Cycles = 3;
            controlSettings.Fibonacci15StepStake_Action = "Reset";
            controlSettings.Fibonacci15StepStake_RevertAfterWin = false;
            controlSettings.KellyStake_StartingBalance = 100;
            controlSettings.KellyStake_Divisor = 1;
            controlSettings.KellyStake_WinProbability = 20;
            controlSettings.KellyLayStake_StartingBalance = 100;
            controlSettings.KellyLayStake_Divisor = 1;
            controlSettings.KellyLayStake_WinProbability = 20;
            controlSettings.KellyLayStake_StakeOrLiability = "Stake";
            controlSettings.ConsecutiveWins_InitialStake = 1;
            controlSettings.ConsecutiveWinsSequence = "";
            controlSettings.ConsecutiveWins_CycleTarget = 1;
            controlSettings.ConsecutiveWins_StayAtMax = false;

            // 21/12/20 - default selection options
            controlSettings.SelectionOption = "Favourite Selection";
            // The selection lists are filled through the Load methods with string values rather
            // than assigned directly; the excluded-favourites list gets an empty string.
            controlSettings.LoadCountryCheckedItems("GB");
            controlSettings.LoadEventCheckedItems("Horse Racing");
            controlSettings.LoadMarketCheckedItems("[Horse Racing] WIN");
            controlSettings.LoadFSFavsCheckedItems("1");
            controlSettings.LoadFSExcFavsCheckedItems("");
            controlSettings.LoadOSOrderCheckedItems("1");
            controlSettings.LoadMultipleTrapStallCheckedItems("1");
            controlSettings.TrapStallSequence = "";
            controlSettings.FavouriteSequence = "";
            controlSettings.WaitForTwoInRow = false;
            controlSettings.FirstTrapWin = 0;
            controlSettings.ExtraScenariosFilter = "";
            controlSettings.ExtraScenariosRecordsMin = 1;
            controlSettings.ExtraScenariosRecordsMax = 2;
            controlSettings.ExtraScenarios2Filter = "";
            controlSettings.ExtraScenarios2Name = "";

            // 24/12/20 - default CycleSimLive settings
            controlSettings.CycleSimLive_Active = false;
            controlSettings.CycleSimLive_Cycles = 1;
            controlSettings.CycleSimLive_StartWith = "Simulator";
            controlSettings.CycleSimLive_ResetStakingOnCycleChange = true;
            controlSettings.CycleSimLive_Sim_PL = -1;
            controlSettings.CycleSimLive_Sim_Balance1 = -1;
            controlSettings.CycleSimLive_Sim_Balance2 = -1;
            controlSettings.CycleSimLive_Sim_Wins = -1;
            controlSettings.CycleSimLive_Sim_Losses = -1;
            controlSettings.CycleSimLive_Sim_WinsConsec = -1;
            controlSettings.CycleSimLive_Sim_LossesConsec = -1;
            controlSettings.CycleSimLive_Sim_BetNo = -1;
            controlSettings.CycleSimLive_Sim_ToRecoverTotal = -1;
            controlSettings.CycleSimLive_Sim_ToRecoverInCycle = -1;
            controlSettings.CycleSimLive_Liv_PL = -1;
            controlSettings.CycleSimLive_Liv_Balance1 = -1;
            controlSettings.CycleSimLive_Liv_Balance2 = -1;
            controlSettings.CycleSimLive_Liv_Wins = -1;
            controlSettings.CycleSimLive_Liv_Losses = -1;
            controlSettings.CycleSimLive_Liv_WinsConsec = -1;
            controlSettings.CycleSimLive_Liv_LossesConsec = -1;
            controlSettings.CycleSimLive_Liv_BetNo = -1;
            controlSettings.CycleSimLive_Liv_ToRecoverTotal = -1;
            controlSettings.CycleSimLive_Liv_ToRecoverInCycle = -1;

            // 03/03/21 - default MaxBookOfSelections value
            controlSettings.MaxBookOfSelections = 500;

            // 20/09/21 - LayPercentUpDown defaults
            controlSettings.LayPercentUpDown_StartingBalance = 100;
            controlSettings.LayPercentUpDown_StakePercent = 1;
            controlSettings.LayPercentUpDown_IfBetWins = -20;
            controlSettings.LayPercentUpDown_IfBetLoses = 100;

            // 24/10/22 - OnePoint defaults
            controlSettings.OnePoint_StakePercentage = 1.0;
            controlSettings.OnePoint_UseFixedPercentage = true;

            // 07/01/23 - ProConservative defaults
            controlSettings.ProConservative_Target = 1.0;
            controlSettings.ProConservative_Divisor = 3;
            controlSettings.ProConservative_TLMultiplier = 7;
            controlSettings.ProConservative_TLDivideBy4 = 13;
            controlSettings.ProConservative_MaxSeriesProfit = 1000.0;
            controlSettings.ProConservative_MinStake = 1.0;
            controlSettings.ProConservative_MaxStake = 100.0;

            // FixedStake is chosen as the active plan, and it uses the FixedStake value of 1 set
            // above.
            controlSettings.StakingPlanSelected = "FixedStake";

            // Each callback is set only when it is still null, so a delegate that the constructor
            // already assigned is kept. Every lambda captures this SystemSettings, so the
            // ControlSettings holds a reference back to it.
            if (controlSettings.UpdateAndSaveSimWalletAction == null)
            {
                controlSettings.UpdateAndSaveSimWalletAction = new Action<int, double>((x, y) => { this.UpdateAndSaveSimWallet(x, y); });
            }

            if (controlSettings.SaveAction == null)
            {
                controlSettings.SaveAction = new Action(() => { Save(); });
            }

            if (controlSettings.ResetStartingBankAction == null)
            {
                // Inside the lambda, ResetStartingBankAction resolves to this SystemSettings
                // member of the same name, not to the ControlSettings property being assigned, so
                // the call does not recurse into itself.
                controlSettings.ResetStartingBankAction = new Action(() => { ResetStartingBankAction(); });
            }

            if (controlSettings.ResetStopConditionAlertsAction == null)
            {
                // The system name passed to the callback is forwarded unchanged to this class's
                // ResetStopConditionAlertsAction.
                controlSettings.ResetStopConditionAlertsAction = new Action<string>((systemName) => { ResetStopConditionAlertsAction(systemName); });
            }


            // Index 0 is the simulated entry and index 1 the live entry; the copies below depend
            // on that order, with Sim_ values going to [0] and Liv_ values to [1].
            controlSettings.CycleSimLiveSettings = new BetBotPro.Views.CycleSimLiveSettings[2];
            controlSettings.CycleSimLiveSettings[0] = new BetBotPro.Views.CycleSimLiveSettings { ItemName = "Simulated" };
            controlSettings.CycleSimLiveSettings[1] = new BetBotPro.Views.CycleSimLiveSettings { ItemName = "Live" };

            // These are one-time copies by assignment, and this method sets up no link between
            // them. Later changes to the CycleSimLive_* properties do not reach the entries
            // through this code.
            controlSettings.CycleSimLiveSettings[0].PL = controlSettings.CycleSimLive_Sim_PL;
            controlSettings.CycleSimLiveSettings[0].Balance1 = controlSettings.CycleSimLive_Sim_Balance1;
            controlSettings.CycleSimLiveSettings[0].Balance2 = controlSettings.CycleSimLive_Sim_Balance2;
            controlSettings.CycleSimLiveSettings[0].Wins = controlSettings.CycleSimLive_Sim_Wins;
            controlSettings.CycleSimLiveSettings[0].Losses = controlSettings.CycleSimLive_Sim_Losses;
            controlSettings.CycleSimLiveSettings[0].WinsConsec = controlSettings.CycleSimLive_Sim_WinsConsec;
            controlSettings.CycleSimLiveSettings[0].LossesConsec = controlSettings.CycleSimLive_Sim_LossesConsec;
            controlSettings.CycleSimLiveSettings[0].BetNo = controlSettings.CycleSimLive_Sim_BetNo;
            controlSettings.CycleSimLiveSettings[0].ToRecoverTotal = controlSettings.CycleSimLive_Sim_ToRecoverTotal;
            controlSettings.CycleSimLiveSettings[0].ToRecoverInCycle = controlSettings.CycleSimLive_Sim_ToRecoverInCycle;
            controlSettings.CycleSimLiveSettings[1].PL = controlSettings.CycleSimLive_Liv_PL;
            controlSettings.CycleSimLiveSettings[1].Balance1 = controlSettings.CycleSimLive_Liv_Balance1;
            controlSettings.CycleSimLiveSettings[1].Balance2 = controlSettings.CycleSimLive_Liv_Balance2;
            controlSettings.CycleSimLiveSettings[1].Wins = controlSettings.CycleSimLive_Liv_Wins;
            controlSettings.CycleSimLiveSettings[1].Losses = controlSettings.CycleSimLive_Liv_Losses;
            controlSettings.CycleSimLiveSettings[1].WinsConsec = controlSettings.CycleSimLive_Liv_WinsConsec;
            controlSettings.CycleSimLiveSettings[1].LossesConsec = controlSettings.CycleSimLive_Liv_LossesConsec;
            controlSettings.CycleSimLiveSettings[1].BetNo = controlSettings.CycleSimLive_Liv_BetNo;
            controlSettings.CycleSimLiveSettings[1].ToRecoverTotal = controlSettings.CycleSimLive_Liv_ToRecoverTotal;
            controlSettings.CycleSimLiveSettings[1].ToRecoverInCycle = controlSettings.CycleSimLive_Liv_ToRecoverInCycle;

            // Both entries share one handler. Because it is subscribed only after the values are
            // copied, the assignments above do not trigger it.
            controlSettings.CycleSimLiveSettings[0].PropertyChanged += OnCycleSimLiveSettings_PropertyChanged;
            controlSettings.CycleSimLiveSettings[1].PropertyChanged += OnCycleSimLiveSettings_PropertyChanged;

            // The returned object already has its callbacks and event subscriptions in place, but
            // it is not yet stored or saved by this method.
            return controlSettings;
        }
    }
}
