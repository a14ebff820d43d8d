/*
 * Turns a DataTable of stored system settings into the bound list of ControlSettings, one entry
 * per row, and saves while keeping the selection by position. UpdateObservableCollection reads
 * each row column by column. It builds the two-item simulated/live summary from the flat
 * CycleSimLive_ values. It then wires every entry's callbacks back to this SystemSettings.
 * SaveAction leads to Save, which records the selected position, calls SaveSettings and then
 * LoadCurrentControlSettings with that position. The shared state is the systemControlSettings
 * field, which each load replaces whole, plus exchange, totalBalance and instanceName, whose
 * values at load time go into every entry.
 */
using BetBotPro.Settings;
using BetBotPro.Helpers;
using BetBotPro.Views;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace BetBotPro.Settings
{
    public partial class SystemSettings : Helpers.NotifyPropertyBase

    {
        /// <summary>
        /// Rebuilds the whole list from the table, one ControlSettings per row, in row order. An
        /// empty table gives an empty list, and the change notification is still raised. Any column
        /// that is missing, or a null in a column read through Convert, throws. The load then stops
        /// partway, leaving the new list partly filled.
        /// </summary>
        private void UpdateObservableCollection(DataTable dt)
        {
            // This assigns the backing field, not the property, so bound views keep showing the
            // old list until the notification at the end of this method.
            systemControlSettings = new ObservableCollection<ControlSettings>();
            // Rows are visited in the table's own order, which becomes the list order and so the
            // positions that Save relies on. A row marked deleted but not yet accepted is still in
            // Rows, and reading any column from it throws.
            foreach (DataRow row in dt.Rows)
            {

                // Every row gets the same exchange, total balance and instance name from this
                // object. Only the stored columns differ between systems.
                ControlSettings cs = new ControlSettings(exchange, totalBalance, instanceName);

                // Convert.ToInt32 accepts an integer, a numeric string or a floating value. A
                // double is rounded to the nearest even number on a tie, so 2.5 gives 2 and 3.5
                // gives 4. Nothing checks that indexes are unique, so two rows with index 3 give
                // two entries, both named System3.
                cs.SystemIndex = Convert.ToInt32(row["SystemIndex"]);
                // The name is not stored. It is built from the index, so index 3 gives "System3".
                // Changing the index changes the name.
                cs.SystemName = string.Format("System{0}", cs.SystemIndex);
                // ToString on DBNull gives an empty string, so text columns tolerate nulls where
                // numeric columns do not.
                cs.SystemNotes = row["SystemNotes"].ToString();
                // Convert.ToBoolean takes a stored bool, a number (any nonzero value is true) or
                // the text True or False in any case. Text such as 1 or yes throws a
                // FormatException and stops the load.
                cs.SystemActive = Convert.ToBoolean(row["SystemActive"]);
                cs.BetType = row["BetType"].ToString();
                cs.BetTimeOption = row["BetTimeOption"].ToString();
                // Text in a double column is parsed with the current culture, so a stored "1.5"
                // can come back as 15 where the comma is the decimal separator. The start and end
                // values are taken as stored, and nothing here checks that start comes before end.
                cs.BetTimeStart = Convert.ToDouble(row["BetTimeStart"]);
                cs.BetTimeEnd = Convert.ToDouble(row["BetTimeEnd"]);
                // Range pairs such as MinOdds and MaxOdds, MinPercentMoney and MaxPercentMoney,
                // and the runner and bet counts below are copied as they are. A minimum above its
                // maximum is loaded without complaint.
                cs.MinOdds = Convert.ToDouble(row["MinOdds"]);
                cs.MaxOdds = Convert.ToDouble(row["MaxOdds"]);
                cs.MinPercentMoney = Convert.ToDouble(row["MinPercentMoney"]);
                cs.MaxPercentMoney = Convert.ToDouble(row["MaxPercentMoney"]);
                // The flag and the price are both read every time, so the price column must hold a
                // number even when the flag is false.
                cs.FixedPriceBetEnabled = Convert.ToBoolean(row["FixedPriceBetEnabled"]);
                cs.FixedPriceBet = Convert.ToDouble(row["FixedPriceBet"]);
                // Count columns go through Convert.ToInt32, so a fractional stored count such as
                // 4.5 becomes 4 by the round-half-to-even rule instead of failing.
                cs.MinRunners = Convert.ToInt32(row["MinRunners"]);
                cs.MaxRunners = Convert.ToInt32(row["MaxRunners"]);
                cs.MaxBackLayPriceRatio = Convert.ToDouble(row["MaxBackLayPriceRatio"]);
                cs.MaxStakeLiability = Convert.ToDouble(row["MaxStakeLiability"]);
                cs.MinNumberofBets = Convert.ToInt32(row["MinNumberofBets"]);
                cs.MaxNumberOfBets = Convert.ToInt32(row["MaxNumberOfBets"]);
                cs.MinAmountMatched = Convert.ToDouble(row["MinAmountMatched"]);
                cs.MaxBackBook = Convert.ToDouble(row["MaxBackBook"]);
                cs.MinLayBook = Convert.ToDouble(row["MinLayBook"]);
                cs.MinPlaceWinners = Convert.ToInt32(row["MinPlaceWinners"]);
                cs.MaxPlaceWinners = Convert.ToInt32(row["MaxPlaceWinners"]);
                // Loss and profit amounts and the winner and loser counts after them are read as
                // plain numbers. Zero is loaded like any other value, and its meaning is left to
                // the code that uses these properties.
                cs.LossAmount = Convert.ToDouble(row["LossAmount"]);
                cs.ProfitAmount = Convert.ToDouble(row["ProfitAmount"]);
                cs.MaxLosers = Convert.ToInt32(row["MaxLosers"]);
                cs.MaxWinners = Convert.ToInt32(row["MaxWinners"]);
                cs.ConsecutiveLosers = Convert.ToInt32(row["ConsecutiveLosers"]);
                cs.ConsecutiveWinners = Convert.ToInt32(row["ConsecutiveWinners"]);
                cs.TrailingStop = Convert.ToBoolean(row["TrailingStop"]);
                cs.BankIncrease = Convert.ToDouble(row["BankIncrease"]);
                cs.BankPercIncrease = Convert.ToDouble(row["BankPercIncrease"]);
                cs.BetonBSP = Convert.ToBoolean(row["BetonBSP"]);
                // Two unsettled-bet limits are read, one named for this system and one for any
                // system. Both are integers copied from the row, and this load does not compare
                // them with each other.
                cs.UnsettledBetsAllowed = Convert.ToInt32(row["UnsettledBetsAllowed"]);
                cs.UnsettledBetsAnySystem = Convert.ToInt32(row["UnsettledBetsAnySystem"]);
                cs.TickOffset = Convert.ToInt32(row["TickOffset"]);
                cs.SkipReserves = Convert.ToBoolean(row["SkipReserves"]);
                cs.PriceBasis = row["PriceBasis"].ToString();
                cs.KeepInplay = Convert.ToBoolean(row["KeepInplay"]);
                cs.IncludeCommission = Convert.ToBoolean(row["IncludeCommission"]);
                cs.UseResultsProfitLoss = Convert.ToBoolean(row["UseResultsProfitLoss"]);
                // The wallet amount comes from the row here. UpdateAndSaveSimWallet, wired further
                // down, is the route by which an entry passes an index and a value back to this
                // object.
                cs.VirtualWalletAmount = Convert.ToDouble(row["VirtualWalletAmount"]);
                cs.PersistStaking = Convert.ToBoolean(row["PersistStaking"]);
                cs.OutputBetCalcs = Convert.ToBoolean(row["OutputBetCalcs"]);
                // From here on each staking plan has its own group of columns. Every group is read
                // for every row, whatever StakingPlanSelected holds, so a table missing an unused
                // plan's columns still throws.
                cs.FixedStake = Convert.ToDouble(row["FixedStake"]);
                cs.PercBankStake_PercBank = Convert.ToDouble(row["PercBankStake_PercBank"]);
                cs.PercBankStake_AdjustUpwardOnly = Convert.ToBoolean(row["PercBankStake_AdjustUpwardOnly"]);
                // RecoveryStake and RecoveryStake2 are separate column sets, and the second adds a
                // bets-per-cycle count. Action columns are text and tolerate nulls, while the
                // cycle counts are integers and do not.
                cs.RecoveryStake_InitialStake = Convert.ToDouble(row["RecoveryStake_InitialStake"]);
                cs.RecoveryStake_Recovery = Convert.ToDouble(row["RecoveryStake_Recovery"]);
                cs.RecoveryStake_Cycles = Convert.ToInt32(row["RecoveryStake_Cycles"]);
                cs.RecoveryStake_Action = row["RecoveryStake_Action"].ToString();
                cs.RecoveryStake2_InitialStake = Convert.ToDouble(row["RecoveryStake2_InitialStake"]);
                cs.RecoveryStake2_Recovery = Convert.ToDouble(row["RecoveryStake2_Recovery"]);
                cs.RecoveryStake2_Cycles = Convert.ToInt32(row["RecoveryStake2_Cycles"]);
                cs.RecoveryStake2_Action = row["RecoveryStake2_Action"].ToString();
                cs.RecoveryStake2_BetsPerCycle = Convert.ToInt32(row["RecoveryStake2_BetsPerCycle"]);
                cs.FixedLiabilityStake_Stake = Convert.ToDouble(row["FixedLiabilityStake_Stake"]);
                cs.FixedLiabilityStake_Recovery = Convert.ToDouble(row["FixedLiabilityStake_Recovery"]);
                cs.FixedLiabilityStake_Cycles = Convert.ToInt32(row["FixedLiabilityStake_Cycles"]);
                cs.FixedLiabilityStake_Action = row["FixedLiabilityStake_Action"].ToString();
                cs.TargetLiabilityStake_Stake = Convert.ToDouble(row["TargetLiabilityStake_Stake"]);
                cs.PercBankLiabilityStake_PercStake = Convert.ToDouble(row["PercBankLiabilityStake_PercStake"]);
                cs.LossPotRecoveryStake_InitialStake = Convert.ToDouble(row["LossPotRecoveryStake_InitialStake"]);
                cs.LossPotRecoveryStake_Recovery = Convert.ToDouble(row["LossPotRecoveryStake_Recovery"]);
                cs.LossPotRecoveryStake_Cycles = Convert.ToInt32(row["LossPotRecoveryStake_Cycles"]);
                cs.LossPotRecoveryStake_Action = row["LossPotRecoveryStake_Action"].ToString();
                cs.LossPotRecoveryStake_MaxLiability = Convert.ToDouble(row["LossPotRecoveryStake_MaxLiability"]);
                cs.FibonacciSequenceStake_InitialStake = Convert.ToDouble(row["FibonacciSequenceStake_InitialStake"]);
                cs.FibonacciSequenceStake_Cycles = Convert.ToInt32(row["FibonacciSequenceStake_Cycles"]);
                cs.FibonacciSequenceStake_Action = row["FibonacciSequenceStake_Action"].ToString();
                cs.FibonacciSequenceStake_RevertAfterWin = Convert.ToBoolean(row["FibonacciSequenceStake_RevertAfterWin"]);
                // Four bands, each with low odds, high odds and percent of bank, are read in band
                // order 1 to 4. Nothing here keeps the bands ordered or stops them from
                // overlapping.
                cs.RensatixStakingPlan_Band1LowOdds = Convert.ToDouble(row["RensatixStakingPlan_Band1LowOdds"]);
                cs.RensatixStakingPlan_Band1HighOdds = Convert.ToDouble(row["RensatixStakingPlan_Band1HighOdds"]);
                cs.RensatixStakingPlan_Band1PercBank = Convert.ToDouble(row["RensatixStakingPlan_Band1PercBank"]);
                cs.RensatixStakingPlan_Band2LowOdds = Convert.ToDouble(row["RensatixStakingPlan_Band2LowOdds"]);
                cs.RensatixStakingPlan_Band2HighOdds = Convert.ToDouble(row["RensatixStakingPlan_Band2HighOdds"]);
                cs.RensatixStakingPlan_Band2PercBank = Convert.ToDouble(row["RensatixStakingPlan_Band2PercBank"]);
                cs.RensatixStakingPlan_Band3LowOdds = Convert.ToDouble(row["RensatixStakingPlan_Band3LowOdds"]);
                cs.RensatixStakingPlan_Band3HighOdds = Convert.ToDouble(row["RensatixStakingPlan_Band3HighOdds"]);
                cs.RensatixStakingPlan_Band3PercBank = Convert.ToDouble(row["RensatixStakingPlan_Band3PercBank"]);
                cs.RensatixStakingPlan_Band4LowOdds = Convert.ToDouble(row["RensatixStakingPlan_Band4LowOdds"]);
                cs.RensatixStakingPlan_Band4HighOdds = Convert.ToDouble(row["RensatixStakingPlan_Band4HighOdds"]);
                cs.RensatixStakingPlan_Band4PercBank = Convert.ToDouble(row["RensatixStakingPlan_Band4PercBank"]);

                cs.Lay1to4StakingPlan_Stake = Convert.ToDouble(row["Lay1to4StakingPlan_Stake"]);

                cs.Lay88StakingPlan_Stake = Convert.ToDouble(row["Lay88StakingPlan_Stake"]);

                cs.Lay88StakingPlan_StakePerc = Convert.ToDouble(row["Lay88StakingPlan_StakePerc"]);

                // This plan has the same five-field shape as RecoveryStake2: initial stake,
                // recovery, cycles, action text and bets per cycle.
                cs.TargetProfitStakingPlan_InitialStake = Convert.ToDouble(row["TargetProfitStakingPlan_InitialStake"]);
                cs.TargetProfitStakingPlan_Recovery = Convert.ToDouble(row["TargetProfitStakingPlan_Recovery"]);
                cs.TargetProfitStakingPlan_Cycles = Convert.ToInt32(row["TargetProfitStakingPlan_Cycles"]);
                cs.TargetProfitStakingPlan_Action = row["TargetProfitStakingPlan_Action"].ToString();
                cs.TargetProfitStakingPlan_BetsPerCycle = Convert.ToInt32(row["TargetProfitStakingPlan_BetsPerCycle"]);

                cs.DAlembertStakingPlan_InitialStake = Convert.ToDouble(row["DAlembertStakingPlan_InitialStake"]);
                cs.DAlembertStakingPlan_ResetLimit = Convert.ToDouble(row["DAlembertStakingPlan_ResetLimit"]);

                cs.ProfitPerRaceStakingPlan_InitialStake = Convert.ToDouble(row["ProfitPerRaceStakingPlan_InitialStake"]);

                cs.RetirementStakingPlan_PercStake = Convert.ToDouble(row["RetirementStakingPlan_PercStake"]);
                cs.RetirementStakingPlan_AvgOdds = Convert.ToDouble(row["RetirementStakingPlan_AvgOdds"]);
                cs.RetirementStakingPlan_AdjustUpwardsOnly = Convert.ToBoolean(row["RetirementStakingPlan_AdjustUpwardsOnly"]);

                // This group mixes kinds: WinnerBets is an integer count, MinimumOdds is a double,
                // and the last two are flags. Each is converted to match its property.
                cs.AccumulatorStake_InitialStake = Convert.ToDouble(row["AccumulatorStake_InitialStake"]);
                cs.AccumulatorStake_WinnerBets = Convert.ToInt32(row["AccumulatorStake_WinnerBets"]);
                cs.AccumulatorStake_MinimumOdds = Convert.ToDouble(row["AccumulatorStake_MinimumOdds"]);
                cs.AccumulatorStake_AdjustLastWinnerBet = Convert.ToBoolean(row["AccumulatorStake_AdjustLastWinnerBet"]);
                cs.AccumulatorStake_ProfitOnly = Convert.ToBoolean(row["AccumulatorStake_ProfitOnly"]);

                cs.CustomMultiplier_InitialStake = Convert.ToDouble(row["CustomMultiplier_InitialStake"]);
                // The multiplier sequence is kept as raw text. This load does not split or check
                // it, so a malformed sequence is not caught here.
                cs.CustomMultiplierSequence = row["CustomMultiplierSequence"].ToString();

                // This plan has the same four columns as FibonacciSequenceStake, but under its own
                // names, so the two plans keep separate settings.
                cs.Fibonacci15StepStake_InitialStake = Convert.ToDouble(row["Fibonacci15StepStake_InitialStake"]);
                cs.Fibonacci15StepStake_Cycles = Convert.ToInt32(row["Fibonacci15StepStake_Cycles"]);
                cs.Fibonacci15StepStake_Action = row["Fibonacci15StepStake_Action"].ToString();
                cs.Fibonacci15StepStake_RevertAfterWin = Convert.ToBoolean(row["Fibonacci15StepStake_RevertAfterWin"]);

                // The back and lay Kelly groups each keep their own starting balance, divisor and
                // win probability. A divisor of zero, or a probability outside 0 to 1, is loaded
                // as stored.
                cs.KellyStake_StartingBalance= Convert.ToDouble(row["KellyStake_StartingBalance"]);
                cs.KellyStake_Divisor = Convert.ToDouble(row["KellyStake_Divisor"]);
                cs.KellyStake_WinProbability = Convert.ToDouble(row["KellyStake_WinProbability"]);

                cs.KellyLayStake_StartingBalance = Convert.ToDouble(row["KellyLayStake_StartingBalance"]);
                cs.KellyLayStake_Divisor = Convert.ToDouble(row["KellyLayStake_Divisor"]);
                cs.KellyLayStake_WinProbability = Convert.ToDouble(row["KellyLayStake_WinProbability"]);
                // Unlike the other Kelly values this is text, so a null gives an empty string
                // instead of throwing.
                cs.KellyLayStake_StakeOrLiability = row["KellyLayStake_StakeOrLiability"].ToString();

                cs.ConsecutiveWins_InitialStake = Convert.ToDouble(row["ConsecutiveWins_InitialStake"]);
                cs.ConsecutiveWinsSequence = row["ConsecutiveWinsSequence"].ToString();

                cs.ConsecutiveWins_CycleTarget = Convert.ToInt32(row["ConsecutiveWins_CycleTarget"]);
                cs.ConsecutiveWins_StayAtMax = Convert.ToBoolean(row["ConsecutiveWins_StayAtMax"]);

                cs.SelectionOption = row["SelectionOption"].ToString();
                // The checked-item lists are stored as text. Each one is handed to its Load method
                // to rebuild that filter's checked state.
                cs.LoadCountryCheckedItems(row["CountryCheckedItems"].ToString());
                cs.LoadEventCheckedItems(row["EventTypeCheckedItems"].ToString());
                cs.LoadMarketCheckedItems(row["MarketTypeCheckedItems"].ToString());
                cs.LoadFSFavsCheckedItems(row["FSFavsCheckedItems"].ToString());
                cs.LoadFSExcFavsCheckedItems(row["FSExcFavsCheckedItems"].ToString());
                // The column read here is named oSOrderCheckedItems, starting with a lower-case o,
                // unlike the other checked-item columns.
                cs.LoadOSOrderCheckedItems(row["oSOrderCheckedItems"].ToString());
                cs.LoadMultipleTrapStallCheckedItems(row["MultipleTrapStallCheckedItems"].ToString());
                // Both sequences stay as raw text, unparsed by this load.
                cs.TrapStallSequence = row["TrapStallSequence"].ToString();
                cs.FavouriteSequence = row["FavouriteSequence"].ToString();
                // FirstTrapWin is an integer, so a null in this column stops the load, while the
                // sequences just above tolerate nulls.
                cs.WaitForTwoInRow = Convert.ToBoolean(row["WaitForTwoInRow"]);
                cs.FirstTrapWin = Convert.ToInt32(row["FirstTrapWin"]);
                cs.ExtraScenariosFilter = row["ExtraScenariosFilter"].ToString();
                cs.ExtraScenariosRecordsMin = Convert.ToDouble(row["ExtraScenariosRecordsMin"]);
                cs.ExtraScenariosRecordsMax = Convert.ToDouble(row["ExtraScenariosRecordsMax"]);
                cs.ExtraScenarios2Filter = row["ExtraScenarios2Filter"].ToString();
                cs.ExtraScenarios2Name = row["ExtraScenarios2Name"].ToString();
                // The flat CycleSimLive_Sim_ and CycleSimLive_Liv_ fields must be filled before
                // the two-item array further down is built, because the array is copied from them.
                cs.CycleSimLive_Active = Convert.ToBoolean(row["CycleSimLive_Active"]);
                cs.CycleSimLive_Cycles = Convert.ToInt32(row["CycleSimLive_Cycles"]);
                cs.CycleSimLive_StartWith = row["CycleSimLive_StartWith"].ToString();
                cs.CycleSimLive_ResetStakingOnCycleChange = Convert.ToBoolean(row["CycleSimLive_ResetStakingOnCycleChange"]);
                // The counts (wins, losses, consecutive runs and bet number) are integers. PL, the
                // balances and the amounts still to recover are doubles.
                cs.CycleSimLive_Sim_PL = Convert.ToDouble(row["CycleSimLive_Sim_PL"]);
                cs.CycleSimLive_Sim_Balance1 = Convert.ToDouble(row["CycleSimLive_Sim_Balance1"]);
                cs.CycleSimLive_Sim_Balance2 = Convert.ToDouble(row["CycleSimLive_Sim_Balance2"]);
                cs.CycleSimLive_Sim_Wins = Convert.ToInt32(row["CycleSimLive_Sim_Wins"]);
                cs.CycleSimLive_Sim_Losses = Convert.ToInt32(row["CycleSimLive_Sim_Losses"]);
                cs.CycleSimLive_Sim_WinsConsec = Convert.ToInt32(row["CycleSimLive_Sim_WinsConsec"]);
                cs.CycleSimLive_Sim_LossesConsec = Convert.ToInt32(row["CycleSimLive_Sim_LossesConsec"]);
                cs.CycleSimLive_Sim_BetNo = Convert.ToInt32(row["CycleSimLive_Sim_BetNo"]);
                cs.CycleSimLive_Sim_ToRecoverTotal = Convert.ToDouble(row["CycleSimLive_Sim_ToRecoverTotal"]);
                cs.CycleSimLive_Sim_ToRecoverInCycle = Convert.ToDouble(row["CycleSimLive_Sim_ToRecoverInCycle"]);
                cs.CycleSimLive_Liv_PL = Convert.ToDouble(row["CycleSimLive_Liv_PL"]);
                cs.CycleSimLive_Liv_Balance1 = Convert.ToDouble(row["CycleSimLive_Liv_Balance1"]);
                cs.CycleSimLive_Liv_Balance2 = Convert.ToDouble(row["CycleSimLive_Liv_Balance2"]);
                cs.CycleSimLive_Liv_Wins = Convert.ToInt32(row["CycleSimLive_Liv_Wins"]);
                cs.CycleSimLive_Liv_Losses = Convert.ToInt32(row["CycleSimLive_Liv_Losses"]);
                cs.CycleSimLive_Liv_WinsConsec = Convert.ToInt32(row["CycleSimLive_Liv_WinsConsec"]);
                cs.CycleSimLive_Liv_LossesConsec = Convert.ToInt32(row["CycleSimLive_Liv_LossesConsec"]);
                cs.CycleSimLive_Liv_BetNo = Convert.ToInt32(row["CycleSimLive_Liv_BetNo"]);
                cs.CycleSimLive_Liv_ToRecoverTotal = Convert.ToDouble(row["CycleSimLive_Liv_ToRecoverTotal"]);
                cs.CycleSimLive_Liv_ToRecoverInCycle = Convert.ToDouble(row["CycleSimLive_Liv_ToRecoverInCycle"]);
                // This single double is not part of the cycle figures and is not copied into the
                // two-item array below.
                cs.MaxBookOfSelections = Convert.ToDouble( row["MaxBookOfSelections"]);
                cs.LayPercentUpDown_StartingBalance = Convert.ToDouble(row["LayPercentUpDown_StartingBalance"]);
                cs.LayPercentUpDown_StakePercent = Convert.ToDouble(row["LayPercentUpDown_StakePercent"]);
                cs.LayPercentUpDown_IfBetWins = Convert.ToDouble(row["LayPercentUpDown_IfBetWins"]);
                cs.LayPercentUpDown_IfBetLoses = Convert.ToDouble(row["LayPercentUpDown_IfBetLoses"]);


                cs.OnePoint_StakePercentage = Convert.ToDouble(row["OnePoint_StakePercentage"]);
                cs.OnePoint_UseFixedPercentage = Convert.ToBoolean(row["OnePoint_UseFixedPercentage"]);

                // TLMultiplier and TLDivideBy4 are read as integers and the rest as doubles, so a
                // stored 2.5 in either integer column becomes 2. MinStake and MaxStake are not
                // checked against each other.
                cs.ProConservative_Target = Convert.ToDouble(row["ProConservative_Target"]);
                cs.ProConservative_Divisor = Convert.ToDouble(row["ProConservative_Divisor"]);
                cs.ProConservative_TLMultiplier = Convert.ToInt32(row["ProConservative_TLMultiplier"]);
                cs.ProConservative_TLDivideBy4 = Convert.ToInt32(row["ProConservative_TLDivideBy4"]);
                cs.ProConservative_MaxSeriesProfit =   Convert.ToDouble(row["ProConservative_MaxSeriesProfit"]);
                cs.ProConservative_MinStake=Convert.ToDouble(row["ProConservative_MinStake"]);
                cs.ProConservative_MaxStake=Convert.ToDouble(row["ProConservative_MaxStake"]);

                // The selected plan is stored as text, and every plan's group was loaded above
                // regardless of its value.
                cs.StakingPlanSelected = row["StakingPlanSelected"].ToString();
                // Handlers are only attached when none is set, so one the object already has is
                // kept. Each lambda captures this SystemSettings, so every ControlSettings keeps a
                // reference back to the object that created it.
                if (cs.UpdateAndSaveSimWalletAction == null)
                    cs.UpdateAndSaveSimWalletAction = (int index, double value) => UpdateAndSaveSimWallet(index, value);
                // Calling SaveAction runs Save below, so any one entry can trigger a save through
                // this object and a reload of the selection by position.
                if (cs.SaveAction == null)
                    cs.SaveAction = () => this.Save(); //Subscribe to the SaveAction on Control Settings
                // The lambda calls this object's ResetStartingBankAction method, which shares its
                // name with the property being set on cs. The call does not go to cs.
                if (cs.ResetStartingBankAction == null)
                    cs.ResetStartingBankAction = () => this.ResetStartingBankAction(); //Subscribe to the ResetStartingBank methods on Control Settings
                // The system name the entry passes is forwarded unchanged to this object's method
                // of the same name.
                if (cs.ResetStopConditionAlertsAction == null)
                    cs.ResetStopConditionAlertsAction = (systemName) => ResetStopConditionAlertsAction(systemName);


                //Cycle sim live info
                cs.CycleSimLiveSettings = new CycleSimLiveSettings[2];
                // Index 0 is always the simulated figures and index 1 the live ones. This order
                // matches the Sim_ and Liv_ columns copied into them below.
                cs.CycleSimLiveSettings[0] = new CycleSimLiveSettings() { ItemName = "Simulated" };
                cs.CycleSimLiveSettings[1] = new CycleSimLiveSettings() { ItemName = "Live" };

                // These are value copies of numbers. Later changes to the array items do not
                // change the flat CycleSimLive_ properties on cs through this code.
                cs.CycleSimLiveSettings[0].PL = cs.CycleSimLive_Sim_PL;
                // These ten copies fill every field the simulated item gets. A field added to
                // CycleSimLiveSettings keeps its default unless a line is added here and in the
                // live block.
                cs.CycleSimLiveSettings[0].Balance1 = cs.CycleSimLive_Sim_Balance1;
                cs.CycleSimLiveSettings[0].Balance2 = cs.CycleSimLive_Sim_Balance2;
                cs.CycleSimLiveSettings[0].Wins = cs.CycleSimLive_Sim_Wins;
                cs.CycleSimLiveSettings[0].Losses = cs.CycleSimLive_Sim_Losses;
                cs.CycleSimLiveSettings[0].WinsConsec = cs.CycleSimLive_Sim_WinsConsec;
                cs.CycleSimLiveSettings[0].LossesConsec = cs.CycleSimLive_Sim_LossesConsec;
                cs.CycleSimLiveSettings[0].BetNo = cs.CycleSimLive_Sim_BetNo;
                cs.CycleSimLiveSettings[0].ToRecoverTotal = cs.CycleSimLive_Sim_ToRecoverTotal;
                cs.CycleSimLiveSettings[0].ToRecoverInCycle = cs.CycleSimLive_Sim_ToRecoverInCycle;

                // The live item gets the same ten fields from the Liv_ values, in the same order
                // as the simulated block.
                cs.CycleSimLiveSettings[1].PL = cs.CycleSimLive_Liv_PL;
                cs.CycleSimLiveSettings[1].Balance1 = cs.CycleSimLive_Liv_Balance1;
                cs.CycleSimLiveSettings[1].Balance2 = cs.CycleSimLive_Liv_Balance2;
                cs.CycleSimLiveSettings[1].Wins = cs.CycleSimLive_Liv_Wins;
                cs.CycleSimLiveSettings[1].Losses = cs.CycleSimLive_Liv_Losses;
                cs.CycleSimLiveSettings[1].WinsConsec = cs.CycleSimLive_Liv_WinsConsec;
                cs.CycleSimLiveSettings[1].LossesConsec = cs.CycleSimLive_Liv_LossesConsec;
                cs.CycleSimLiveSettings[1].BetNo = cs.CycleSimLive_Liv_BetNo;
                cs.CycleSimLiveSettings[1].ToRecoverTotal = cs.CycleSimLive_Liv_ToRecoverTotal;
                cs.CycleSimLiveSettings[1].ToRecoverInCycle = cs.CycleSimLive_Liv_ToRecoverInCycle;

                // The handlers are attached only after the stored values are copied. Setting the
                // initial values therefore never reaches OnCycleSimLiveSettings_PropertyChanged.
                cs.CycleSimLiveSettings[0].PropertyChanged += OnCycleSimLiveSettings_PropertyChanged;
                // Both items share one handler, so the sender is the only thing that says which of
                // the two changed.
                cs.CycleSimLiveSettings[1].PropertyChanged += OnCycleSimLiveSettings_PropertyChanged;

                // The item is added only once it is fully filled and wired, so the list never
                // holds a half-built entry.
                systemControlSettings.Add(cs);
            }
            // One notification for the whole new list, raised after every row is added, so bound
            // views switch to the finished list in a single step.
            OnPropertyChanged(PropertyOf<SystemSettings>.Resolve(x => x.SystemControlSettings));

            // Ends the method after the single notification, and nothing else runs.
            return;
        }
        /// <summary>
        /// Saves all settings and then reloads the selection. The selection is restored by its
        /// position in the list, not by object reference.
        /// </summary>
        public void Save()
        {
            // The position is read before saving. IndexOf gives -1 when CurrentControlSettings is
            // null or not in the list, and that -1 is passed on to the reload unchanged.
            int currentSelectsIndex = systemControlSettings.IndexOf(CurrentControlSettings);
            //Save the control settings
            SaveSettings();
            //Reload the control settings
            LoadCurrentControlSettings(currentSelectsIndex);
        }
    }
}
