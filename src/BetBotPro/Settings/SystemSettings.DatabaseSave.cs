/*
 * Writes every system's settings for the current instance into a SQLite file, replacing whatever
 * that instance had stored before. SaveSettings first copies CurrentControlSettings into the
 * matching entry of SystemControlSettings. It then opens a connection and, inside one transaction,
 * runs sqlCreateTable, deletes the instance's rows, runs sqlResetAutoIncrement and inserts one row
 * per entry of systemControlSettings. If a select then finds no rows for the instance, it inserts
 * a row built from DefaultSystemParameters. The preventSaveRentry flag is shared with the rest of
 * the class and is checked before any of this work.
 */
using BetBotPro.Helpers;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BetBotPro.Settings
{
    /// <summary>
    /// Store the settings per control
    /// </summary>
    public partial class SystemSettings : NotifyPropertyBase
    {
        /// <summary>
        /// Save user settings to the database
        /// </summary>
        private void SaveSettings()
        {
            // The whole save is wrapped so that any failure, whether opening the file, a bad
            // parameter or a failed insert, ends in the catch below. A failure before the commit
            // leaves the transaction uncommitted, so the delete and the inserts are not kept
            // together. The caller gets no exception back; the only trace of a failed save is the
            // log entry.
            try
            {
                // When preventSaveRentry is already true, the method skips all database work and
                // goes straight to the finally block.
                if (!preventSaveRentry)
                {
                    // The flag is set before the list is touched or the file is opened. A call to
                    // SaveSettings that arrives while this save is running then takes the early
                    // path at the guard above.
                    preventSaveRentry = true;

                    // Puts the current system's settings back into the list before the list is
                    // written out. The match is by SystemName only. For example, with entries
                    // named A, B and C and a current system named B, index 1 is replaced by
                    // CurrentControlSettings. If no entry matches, the list is left as it was and
                    // the current settings are not added to it.
                    for (int i = 0; i < SystemControlSettings.Count; i++)
                    {
                        if (SystemControlSettings[i].SystemName == CurrentControlSettings.SystemName)
                        {
                            // The list slot now holds the CurrentControlSettings object itself,
                            // not a copy made here.
                            SystemControlSettings[i] = CurrentControlSettings;
                            // Only the first entry with a matching name is replaced. Any later
                            // entries with the same SystemName keep their old values and are still
                            // written by the insert loop.
                            break;
                        }
                    }

                    // The table is created once, outside the connection and the retry loop below.
                    // It only collects the rows returned by the instance select.
                    DataTable s = new DataTable();

                    // The data source is built by appending fileName directly to baseDir, so
                    // baseDir must already end with a path separator for the file to land in that
                    // folder. The using block disposes the connection when the save finishes or
                    // throws.
                    using (var conn = new SQLiteConnection($"Data Source={baseDir}" + fileName + ";Version=3;"))
                    {
                        conn.Open();

                        // Every statement below runs on this one connection, so all of them fall
                        // inside this transaction. Disposing the transaction without reaching
                        // Commit undoes the delete. Without the transaction, a failure part way
                        // through the inserts would leave the instance with only some of its
                        // systems stored.
                        using (var transaction = conn.BeginTransaction())
                        {
                            // One command object is reused for every statement in the save. Only
                            // its CommandText is changed between steps, and its Parameters
                            // collection is added to as each step runs.
                            using (var cmd = new SQLiteCommand(sqlCreateTable, conn))
                            {
                                cmd.CommandType = CommandType.Text;
                                // sqlCreateTable is run first, before any statement that reads
                                // from or writes to the settings table.
                                cmd.ExecuteNonQuery();

                                // first delete all system settings for instance
                                cmd.CommandText = sqlDelete;
                                // Only rows whose instance equals instanceName are deleted. Rows
                                // saved under other instance names in the same file stay
                                // untouched. The instance's rows are then rebuilt from the list,
                                // so the stored set matches the list after the commit.
                                cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                cmd.ExecuteNonQuery();

                                // reset auto increment
                                cmd.CommandText = sqlResetAutoIncrement;
                                // Runs right after the delete and before the first insert.
                                cmd.ExecuteNonQuery();

                                // then persist all system settings
                                foreach (var s2 in systemControlSettings)
                                {
                                    // The text has to be set inside the loop because the command
                                    // still holds sqlResetAutoIncrement when the first row is
                                    // reached. On later passes it is simply set to the same
                                    // statement again.
                                    cmd.CommandText = sqlInsert;

                                    // SQLite matches named parameters to placeholders of the same
                                    // name in the statement text. Any name added or renamed in
                                    // this block must also be changed in sqlInsert, and in
                                    // DefaultSystemParameters, which feeds the same statement. The
                                    // instance value ties each inserted row to instanceName, so
                                    // the delete above removes the row again on the next save.
                                    cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                    cmd.Parameters.Add(new SQLiteParameter("@SystemIndex", s2.SystemIndex));
                                    cmd.Parameters.Add(new SQLiteParameter("@SystemNotes", s2.SystemNotes));
                                    cmd.Parameters.Add(new SQLiteParameter("@SystemActive", s2.SystemActive));
                                    // The country, event type and market type selections are
                                    // stored through their Text properties rather than as the item
                                    // collections themselves. Each selection therefore occupies a
                                    // single column.
                                    cmd.Parameters.Add(new SQLiteParameter("@CountryCheckedItems", s2.CountryCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@EventTypeCheckedItems", s2.EventTypeCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@MarketTypeCheckedItems", s2.MarketTypeCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@BetType", s2.BetType));
                                    cmd.Parameters.Add(new SQLiteParameter("@BetTimeOption", s2.BetTimeOption));
                                    cmd.Parameters.Add(new SQLiteParameter("@BetTimeStart", s2.BetTimeStart));
                                    cmd.Parameters.Add(new SQLiteParameter("@BetTimeEnd", s2.BetTimeEnd));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinOdds", s2.MinOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxOdds", s2.MaxOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinPercentMoney", s2.MinPercentMoney));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxPercentMoney", s2.MaxPercentMoney));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedPriceBetEnabled", s2.FixedPriceBetEnabled));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedPriceBet", s2.FixedPriceBet));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinRunners", s2.MinRunners));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxRunners", s2.MaxRunners));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxBackLayPriceRatio", s2.MaxBackLayPriceRatio));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxStakeLiability", s2.MaxStakeLiability));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinNumberofBets", s2.MinNumberofBets));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxNumberOfBets", s2.MaxNumberOfBets));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinAmountMatched", s2.MinAmountMatched));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxBackBook", s2.MaxBackBook));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinLayBook", s2.MinLayBook));
                                    cmd.Parameters.Add(new SQLiteParameter("@MinPlaceWinners", s2.MinPlaceWinners));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxPlaceWinners", s2.MaxPlaceWinners));
                                    cmd.Parameters.Add(new SQLiteParameter("@LossAmount", s2.LossAmount));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProfitAmount", s2.ProfitAmount));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxLosers", s2.MaxLosers));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxWinners", s2.MaxWinners));
                                    cmd.Parameters.Add(new SQLiteParameter("@ConsecutiveLosers", s2.ConsecutiveLosers));
                                    cmd.Parameters.Add(new SQLiteParameter("@ConsecutiveWinners", s2.ConsecutiveWinners));
                                    cmd.Parameters.Add(new SQLiteParameter("@TrailingStop", s2.TrailingStop));
                                    cmd.Parameters.Add(new SQLiteParameter("@BankIncrease", s2.BankIncrease));
                                    cmd.Parameters.Add(new SQLiteParameter("@BankPercIncrease", s2.BankPercIncrease));
                                    cmd.Parameters.Add(new SQLiteParameter("@BetonBSP", s2.BetonBSP));
                                    cmd.Parameters.Add(new SQLiteParameter("@UnsettledBetsAllowed", s2.UnsettledBetsAllowed));
                                    cmd.Parameters.Add(new SQLiteParameter("@UnsettledBetsAnySystem", s2.UnsettledBetsAnySystem));
                                    cmd.Parameters.Add(new SQLiteParameter("@TickOffset", s2.TickOffset));
                                    cmd.Parameters.Add(new SQLiteParameter("@SkipReserves", s2.SkipReserves));
                                    cmd.Parameters.Add(new SQLiteParameter("@PriceBasis", s2.PriceBasis));
                                    cmd.Parameters.Add(new SQLiteParameter("@KeepInplay", s2.KeepInplay));
                                    cmd.Parameters.Add(new SQLiteParameter("@IncludeCommission", s2.IncludeCommission));
                                    cmd.Parameters.Add(new SQLiteParameter("@UseResultsProfitLoss", s2.UseResultsProfitLoss));
                                    cmd.Parameters.Add(new SQLiteParameter("@VirtualWalletAmount", s2.VirtualWalletAmount));
                                    // The selected staking plan is stored together with the
                                    // settings of every plan listed below. Settings for plans that
                                    // are not selected are saved as well and are kept for a later
                                    // switch.
                                    cmd.Parameters.Add(new SQLiteParameter("@StakingPlanSelected", s2.StakingPlanSelected));
                                    cmd.Parameters.Add(new SQLiteParameter("@PersistStaking", s2.PersistStaking));
                                    cmd.Parameters.Add(new SQLiteParameter("@OutputBetCalcs", s2.OutputBetCalcs));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedStake", s2.FixedStake));
                                    // The prefix before each underscore groups the values by
                                    // staking plan. Each plan's values go into their own columns,
                                    // so adding a setting to one plan means one more parameter
                                    // here and one more column in the table.
                                    cmd.Parameters.Add(new SQLiteParameter("@PercBankStake_PercBank", s2.PercBankStake_PercBank));
                                    cmd.Parameters.Add(new SQLiteParameter("@PercBankStake_AdjustUpwardOnly", s2.PercBankStake_AdjustUpwardOnly));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake_InitialStake", s2.RecoveryStake_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake_Recovery", s2.RecoveryStake_Recovery));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake_Action", s2.RecoveryStake_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake_Cycles", s2.RecoveryStake_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake2_InitialStake", s2.RecoveryStake2_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake2_Recovery", s2.RecoveryStake2_Recovery));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake2_Action", s2.RecoveryStake2_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake2_Cycles", s2.RecoveryStake2_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@RecoveryStake2_BetsPerCycle", s2.RecoveryStake2_BetsPerCycle));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Stake", s2.FixedLiabilityStake_Stake));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Recovery", s2.FixedLiabilityStake_Recovery));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Action", s2.FixedLiabilityStake_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Cycles", s2.FixedLiabilityStake_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@TargetLiabilityStake_Stake", s2.TargetLiabilityStake_Stake));
                                    cmd.Parameters.Add(new SQLiteParameter("@PercBankLiabilityStake_PercStake", s2.PercBankLiabilityStake_PercStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_InitialStake", s2.LossPotRecoveryStake_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_Recovery", s2.LossPotRecoveryStake_Recovery));
                                    cmd.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_Cycles", s2.LossPotRecoveryStake_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_Action", s2.LossPotRecoveryStake_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_MaxLiability", s2.LossPotRecoveryStake_MaxLiability));
                                    cmd.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_InitialStake", s2.FibonacciSequenceStake_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_Cycles", s2.FibonacciSequenceStake_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_Action", s2.FibonacciSequenceStake_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_RevertAfterWin", s2.FibonacciSequenceStake_RevertAfterWin));
                                    // The Rensatix values come in four bands, and each band has
                                    // the same three fields: a low odds, a high odds and a bank
                                    // percentage. All twelve are written on every save.
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band1LowOdds", s2.RensatixStakingPlan_Band1LowOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band1HighOdds", s2.RensatixStakingPlan_Band1HighOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band1PercBank", s2.RensatixStakingPlan_Band1PercBank));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band2LowOdds", s2.RensatixStakingPlan_Band2LowOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band2HighOdds", s2.RensatixStakingPlan_Band2HighOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band2PercBank", s2.RensatixStakingPlan_Band2PercBank));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band3LowOdds", s2.RensatixStakingPlan_Band3LowOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band3HighOdds", s2.RensatixStakingPlan_Band3HighOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band3PercBank", s2.RensatixStakingPlan_Band3PercBank));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band4LowOdds", s2.RensatixStakingPlan_Band4LowOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band4HighOdds", s2.RensatixStakingPlan_Band4HighOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band4PercBank", s2.RensatixStakingPlan_Band4PercBank));
                                    cmd.Parameters.Add(new SQLiteParameter("@Lay1to4StakingPlan_Stake", s2.Lay1to4StakingPlan_Stake));
                                    cmd.Parameters.Add(new SQLiteParameter("@Lay88StakingPlan_Stake", s2.Lay88StakingPlan_Stake));
                                    cmd.Parameters.Add(new SQLiteParameter("@Lay88StakingPlan_StakePerc", s2.Lay88StakingPlan_StakePerc));
                                    cmd.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_InitialStake", s2.TargetProfitStakingPlan_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_Recovery", s2.TargetProfitStakingPlan_Recovery));
                                    cmd.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_Cycles", s2.TargetProfitStakingPlan_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_Action", s2.TargetProfitStakingPlan_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_BetsPerCycle", s2.TargetProfitStakingPlan_BetsPerCycle));
                                    cmd.Parameters.Add(new SQLiteParameter("@DAlembertStakingPlan_InitialStake", s2.DAlembertStakingPlan_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@DAlembertStakingPlan_ResetLimit", s2.DAlembertStakingPlan_ResetLimit));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProfitPerRaceStakingPlan_InitialStake", s2.ProfitPerRaceStakingPlan_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@RetirementStakingPlan_PercStake", s2.RetirementStakingPlan_PercStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@RetirementStakingPlan_AvgOdds", s2.RetirementStakingPlan_AvgOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@RetirementStakingPlan_AdjustUpwardsOnly", s2.RetirementStakingPlan_AdjustUpwardsOnly));
                                    cmd.Parameters.Add(new SQLiteParameter("@AccumulatorStake_InitialStake", s2.AccumulatorStake_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@AccumulatorStake_WinnerBets", s2.AccumulatorStake_WinnerBets));
                                    cmd.Parameters.Add(new SQLiteParameter("@AccumulatorStake_MinimumOdds", s2.AccumulatorStake_MinimumOdds));
                                    cmd.Parameters.Add(new SQLiteParameter("@AccumulatorStake_AdjustLastWinnerBet", s2.AccumulatorStake_AdjustLastWinnerBet));
                                    cmd.Parameters.Add(new SQLiteParameter("@AccumulatorStake_ProfitOnly", s2.AccumulatorStake_ProfitOnly));
                                    cmd.Parameters.Add(new SQLiteParameter("@CustomMultiplier_InitialStake", s2.CustomMultiplier_InitialStake));
                                    // The custom multiplier sequence is passed as the property
                                    // value itself, unlike the checked item lists, which go
                                    // through their Text properties.
                                    cmd.Parameters.Add(new SQLiteParameter("@CustomMultiplierSequence", s2.CustomMultiplierSequence));
                                    cmd.Parameters.Add(new SQLiteParameter("@SelectionOption", s2.SelectionOption));
                                    // The favourites, excluded favourites, order and multiple
                                    // trap/stall selections go through their Text properties, the
                                    // same way as the country and market lists above.
                                    cmd.Parameters.Add(new SQLiteParameter("@FSFavsCheckedItems", s2.FSFavsCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@FSExcFavsCheckedItems", s2.FSExcFavsCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@oSOrderCheckedItems", s2.OSOrderCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@TrapStallSequence", s2.TrapStallSequence));
                                    cmd.Parameters.Add(new SQLiteParameter("@FavouriteSequence", s2.FavouriteSequence));
                                    cmd.Parameters.Add(new SQLiteParameter("@MultipleTrapStallCheckedItems", s2.MultipleTrapStallCheckedItemsText));
                                    cmd.Parameters.Add(new SQLiteParameter("@WaitForTwoInRow", s2.WaitForTwoInRow));
                                    // FirstTrapWin is nullable. GetValueOrDefault turns a null
                                    // into the default of its underlying type, so the column
                                    // receives that default rather than a null.
                                    cmd.Parameters.Add(new SQLiteParameter("@FirstTrapWin", s2.FirstTrapWin.GetValueOrDefault()));
                                    cmd.Parameters.Add(new SQLiteParameter("@ExtraScenariosFilter", s2.ExtraScenariosFilter));
                                    cmd.Parameters.Add(new SQLiteParameter("@ExtraScenariosRecordsMin", s2.ExtraScenariosRecordsMin));
                                    cmd.Parameters.Add(new SQLiteParameter("@ExtraScenariosRecordsMax", s2.ExtraScenariosRecordsMax));
                                    cmd.Parameters.Add(new SQLiteParameter("@ExtraScenarios2Filter", s2.ExtraScenarios2Filter));
                                    cmd.Parameters.Add(new SQLiteParameter("@ExtraScenarios2Name", s2.ExtraScenarios2Name));
                                    // The cycle state is saved as one group of flags followed by
                                    // two parallel sets, Sim and Liv. Each set holds the same
                                    // fields: profit and loss, two balances, win and loss counts
                                    // and their consecutive runs, the bet number and the amounts
                                    // to recover. Running totals are therefore restored as they
                                    // were at the time of the save.
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Active", s2.CycleSimLive_Active));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Cycles", s2.CycleSimLive_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_StartWith", s2.CycleSimLive_StartWith));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_ResetStakingOnCycleChange", s2.CycleSimLive_ResetStakingOnCycleChange));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_PL", s2.CycleSimLive_Sim_PL));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Balance1", s2.CycleSimLive_Sim_Balance1));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Balance2", s2.CycleSimLive_Sim_Balance2));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Wins", s2.CycleSimLive_Sim_Wins));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Losses", s2.CycleSimLive_Sim_Losses));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_WinsConsec", s2.CycleSimLive_Sim_WinsConsec));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_LossesConsec", s2.CycleSimLive_Sim_LossesConsec));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_BetNo", s2.CycleSimLive_Sim_BetNo));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_ToRecoverTotal", s2.CycleSimLive_Sim_ToRecoverTotal));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_ToRecoverInCycle", s2.CycleSimLive_Sim_ToRecoverInCycle));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_PL", s2.CycleSimLive_Liv_PL));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Balance1", s2.CycleSimLive_Liv_Balance1));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Balance2", s2.CycleSimLive_Liv_Balance2));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Wins", s2.CycleSimLive_Liv_Wins));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Losses", s2.CycleSimLive_Liv_Losses));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_WinsConsec", s2.CycleSimLive_Liv_WinsConsec));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_LossesConsec", s2.CycleSimLive_Liv_LossesConsec));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_BetNo", s2.CycleSimLive_Liv_BetNo));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_ToRecoverTotal", s2.CycleSimLive_Liv_ToRecoverTotal));
                                    cmd.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_ToRecoverInCycle", s2.CycleSimLive_Liv_ToRecoverInCycle));
                                    // The Fibonacci 15 step plan uses the same four fields as the
                                    // Fibonacci sequence plan above, stored in separate columns.
                                    cmd.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_InitialStake", s2.Fibonacci15StepStake_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_Cycles", s2.Fibonacci15StepStake_Cycles));
                                    cmd.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_Action", s2.Fibonacci15StepStake_Action));
                                    cmd.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_RevertAfterWin", s2.Fibonacci15StepStake_RevertAfterWin));
                                    // The Kelly back and Kelly lay plans each have their own
                                    // balance, divisor and win probability. Only the lay plan has
                                    // the extra stake or liability choice.
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyStake_StartingBalance", s2.KellyStake_StartingBalance));
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyStake_Divisor", s2.KellyStake_Divisor));
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyStake_WinProbability", s2.KellyStake_WinProbability));
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyLayStake_StartingBalance", s2.KellyLayStake_StartingBalance));
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyLayStake_Divisor", s2.KellyLayStake_Divisor));
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyLayStake_WinProbability", s2.KellyLayStake_WinProbability));
                                    cmd.Parameters.Add(new SQLiteParameter("@KellyLayStake_StakeOrLiability", s2.KellyLayStake_StakeOrLiability));
                                    cmd.Parameters.Add(new SQLiteParameter("@ConsecutiveWins_InitialStake", s2.ConsecutiveWins_InitialStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@ConsecutiveWinsSequence", s2.ConsecutiveWinsSequence));
                                    cmd.Parameters.Add(new SQLiteParameter("@ConsecutiveWins_CycleTarget", s2.ConsecutiveWins_CycleTarget));
                                    cmd.Parameters.Add(new SQLiteParameter("@ConsecutiveWins_StayAtMax", s2.ConsecutiveWins_StayAtMax));
                                    cmd.Parameters.Add(new SQLiteParameter("@MaxBookOfSelections", s2.MaxBookOfSelections));
                                    // The lay percent up/down plan keeps separate adjustments for
                                    // a bet that wins and a bet that loses. Both are saved
                                    // alongside the starting balance and the stake percent.
                                    cmd.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_StartingBalance", s2.LayPercentUpDown_StartingBalance));
                                    cmd.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_StakePercent", s2.LayPercentUpDown_StakePercent));
                                    cmd.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_IfBetWins", s2.LayPercentUpDown_IfBetWins));
                                    cmd.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_IfBetLoses", s2.LayPercentUpDown_IfBetLoses));
                                    cmd.Parameters.Add(new SQLiteParameter("@OnePoint_StakePercentage", s2.OnePoint_StakePercentage));
                                    cmd.Parameters.Add(new SQLiteParameter("@OnePoint_UseFixedPercentage", s2.OnePoint_UseFixedPercentage));
                                    // The ProConservative values end the parameter block. A new
                                    // setting added to sqlInsert after them needs a parameter at
                                    // this point in the loop.
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_Target", s2.ProConservative_Target));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_Divisor", s2.ProConservative_Divisor));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_TLMultiplier", s2.ProConservative_TLMultiplier));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_TLDivideBy4", s2.ProConservative_TLDivideBy4));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_MaxSeriesProfit", s2.ProConservative_MaxSeriesProfit));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_MinStake", s2.ProConservative_MinStake));
                                    cmd.Parameters.Add(new SQLiteParameter("@ProConservative_MaxStake", s2.ProConservative_MaxStake));

                                    // One insert runs per entry of systemControlSettings. An empty
                                    // list runs no inserts at all and leaves the instance without
                                    // rows, which the loop below handles.
                                    cmd.ExecuteNonQuery();
                                }

                                // if no system settings for instance exist then insert the defaults
                                do
                                {
                                    // The loop reads back the instance's rows after the inserts.
                                    // Because it is a do-while, the select always runs at least
                                    // once.
                                    cmd.CommandText = sqlSelect;
                                    cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                                    using (SQLiteDataReader ndr = cmd.ExecuteReader())
                                    {
                                        // Load adds the returned rows to the table. Each time it
                                        // runs, the table is still empty, because the loop only
                                        // repeats after finding zero rows.
                                        s.Load(ndr);
                                    }

                                    // Example: with an empty settings list, the delete clears the
                                    // instance and no inserts run. The first select then returns 0
                                    // rows, so the defaults are inserted and the loop repeats. The
                                    // second select finds that row and the loop ends. With a
                                    // non-empty list, the first select finds rows and nothing more
                                    // is inserted.
                                    if (s.Rows.Count == 0)
                                    {
                                        cmd.CommandText = sqlInsert;
                                        // DefaultSystemParameters supplies the whole parameter
                                        // list for sqlInsert in one call. The default row is
                                        // written to the same table as a normal save.
                                        cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());
                                        cmd.ExecuteNonQuery();
                                    }

                                } while (s.Rows.Count == 0);
                            }

                            // The delete, the inserts and any default row become permanent
                            // together here. The commit is skipped whenever an exception is thrown
                            // earlier in the block.
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged at error level and then swallowed. The finally block
                // still clears the flag, and the caller carries on as though the save had
                // completed.
                NLog.Log(global::NLog.LogLevel.Error, ex, "Logs");
            }
            finally
            {
                // The flag is cleared whether the save completed, threw, or was skipped by the
                // guard at the top. This includes a call that found the flag already set on entry.
                preventSaveRentry = false;
            }
        }
    }
}
