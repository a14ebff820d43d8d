/*
 * Copies the settings row of the currently selected system from this instance's settings database
 * into a separate SQLite file that the caller names. ExportCurrentSystem reads the row matching
 * CurrentControlSettings.SystemIndex and instanceName into a DataTable. It maps each column onto a
 * new ControlSettings object, then reads those properties back as parameters for a single insert
 * into the export file. Both databases go through the same sqlCreateTable statement, and each side
 * runs in its own transaction. When no row matches, the method returns without opening the export
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace BetBotPro.Settings
{
    public partial class SystemSettings : Helpers.NotifyPropertyBase
    {
        /// <summary>
        /// Exports the selected system to exportFilename in two phases. First it reads from the
        /// source database and closes it, then it writes to the export file, so the two databases
        /// are never open at the same time here. If the selected system has no row, nothing is
        /// written and nothing is raised, so a caller cannot tell that case from a successful
        /// export through the void return. Conversion and SQLite exceptions propagate unchanged to
        /// the caller.
        /// </summary>
        public void ExportCurrentSystem(string exportFilename)
        {
            // Declared outside the connection block so the loaded rows outlive the source
            // connection and can be mapped after it is disposed. DataTable.Load buffers the whole
            // result in memory, so nothing later depends on the reader staying open.
            DataTable dt = new DataTable();

            // baseDir and fileName are concatenated with no separator added, so baseDir must
            // already end with a path separator. For example, a baseDir of data/ and a fileName of
            // settings.db give Data Source=data/settings.db, but a baseDir of data gives
            // datasettings.db.
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + baseDir + fileName + ";Version=3;"))
            {
                // The connection must be open before BeginTransaction is called;
                // System.Data.SQLite refuses to start a transaction on a closed connection.
                db.Open();

                // The setup statement and the select share this transaction, which is committed at
                // the end of the block. If either throws, disposing the uncommitted transaction
                // rolls it back, discarding anything the setup statement changed.
                using (SQLiteTransaction sqTransaction = db.BeginTransaction())
                {
                    // One command object serves both statements. It first carries sqlCreateTable,
                    // then has its text replaced by the select. Parameters are added only after
                    // the setup statement has run, so they never travel with it.
                    using (SQLiteCommand com = new SQLiteCommand(sqlCreateTable, db))
                    {
                        // Text is already the ADO.NET default; setting it here also covers the
                        // later text swap, because CommandType stays on the reused command.
                        com.CommandType = CommandType.Text;
                        // sqlCreateTable runs on the source before the select, just as it runs on
                        // the export file before the insert. Both databases therefore pass through
                        // the same setup statement before they are read or written.
                        com.ExecuteNonQuery();

                        // dt was created empty a few lines above and nothing fills it before this
                        // test, so this branch runs on every call.
                        if (dt.Rows.Count == 0)
                        {
                            com.CommandText = sqlSelectSingleSystem;
                            // Both values are bound by name into sqlSelectSingleSystem, so these
                            // names, including the @ prefix, must match the placeholders in that
                            // statement. The index comes from the currently loaded settings, not
                            // from an argument, so the method can only export whichever system is
                            // current.
                            com.Parameters.Add(new SQLiteParameter("@SystemIndex", CurrentControlSettings.SystemIndex));
                            // instanceName is bound here for the read and again as @Instance for
                            // the insert, so the row read and the row written are tied to the same
                            // instance name.
                            com.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            using (SQLiteDataReader reader = com.ExecuteReader())
                            {
                                // Load reads every row the query returns, but only the first is
                                // mapped later. If the filter matches more than one row, the
                                // others are ignored without any warning.
                                dt.Load(reader);
                            }
                        }
                    }
                    // The commit keeps whatever the setup statement changed on the source; the
                    // select itself changes nothing.
                    sqTransaction.Commit();
                }
            }

            // With zero rows, for example when no row carries this index and instance name, the
            // method ends here without creating or touching the export file.
            if (dt.Rows.Count > 0)
            {
                // A new ControlSettings acts as a staging object. Every column passes through its
                // properties and list loaders and is then read back for the insert, so the export
                // holds what those properties return rather than the raw column values. Its
                // constructor gets the exchange, total balance and instance name of this settings
                // object, none of which come from the row.
                ControlSettings cSettings = new ControlSettings(exchange, totalBalance, instanceName);

                // Only the first matching row is used. Every name looked up below must exist in
                // the loaded table, because DataRow's string indexer throws ArgumentException for
                // an unknown column, and that would abort the whole export before the export file
                // is opened.
                DataRow dr = dt.Rows[0];

                #region other get values

                cSettings.SystemIndex = Convert.ToInt32(dr["SystemIndex"]);
                // The name is rebuilt from the index rather than read from the row; for example,
                // SystemIndex 7 gives System7. SystemName is not among the insert parameters below
                // either, so no name value from the source reaches the export file.
                cSettings.SystemName = string.Format("System{0}", cSettings.SystemIndex);
                // Text columns are copied with ToString, so a NULL note becomes an empty string
                // and is written back as an empty string, not as NULL.
                cSettings.SystemNotes = dr["SystemNotes"].ToString();
                // Convert.ToBoolean reads any nonzero integer as true and zero as false. It also
                // accepts the strings True and False in any letter case; any other text throws
                // FormatException.
                cSettings.SystemActive = Convert.ToBoolean(dr["SystemActive"]);
                cSettings.BetType = dr["BetType"].ToString();
                cSettings.BetTimeOption = dr["BetTimeOption"].ToString();
                // A value stored as an integer or real converts directly. A value stored as text
                // is parsed with the current thread culture, so its decimal separator must match
                // that culture.
                cSettings.BetTimeStart = Convert.ToDouble(dr["BetTimeStart"]);
                cSettings.BetTimeEnd = Convert.ToDouble(dr["BetTimeEnd"]);
                // Each minimum and its maximum are copied independently, and nothing here checks
                // that the minimum does not exceed the maximum. The same applies to the other Min
                // and Max pairs below.
                cSettings.MinOdds = Convert.ToDouble(dr["MinOdds"]);
                cSettings.MaxOdds = Convert.ToDouble(dr["MaxOdds"]);
                cSettings.MinPercentMoney = Convert.ToDouble(dr["MinPercentMoney"]);
                cSettings.MaxPercentMoney = Convert.ToDouble(dr["MaxPercentMoney"]);
                // The enable flag and the fixed price are separate columns. Both are exported
                // regardless of whether the flag is set, so a disabled fixed price keeps its
                // stored value in the export.
                cSettings.FixedPriceBetEnabled = Convert.ToBoolean(dr["FixedPriceBetEnabled"]);
                cSettings.FixedPriceBet = Convert.ToDouble(dr["FixedPriceBet"]);
                // If the column holds a real rather than an integer, Convert.ToInt32 rounds to the
                // nearest whole number, with ties going to the even neighbour: 2.5 becomes 2 and
                // 3.5 becomes 4. A 64-bit integer outside the Int32 range throws
                // OverflowException.
                cSettings.MinRunners = Convert.ToInt32(dr["MinRunners"]);
                cSettings.MaxRunners = Convert.ToInt32(dr["MaxRunners"]);
                cSettings.MaxBackLayPriceRatio = Convert.ToDouble(dr["MaxBackLayPriceRatio"]);
                cSettings.MaxStakeLiability = Convert.ToDouble(dr["MaxStakeLiability"]);
                cSettings.MinNumberofBets = Convert.ToInt32(dr["MinNumberofBets"]);
                cSettings.MaxNumberOfBets = Convert.ToInt32(dr["MaxNumberOfBets"]);
                cSettings.MinAmountMatched = Convert.ToDouble(dr["MinAmountMatched"]);
                cSettings.MaxBackBook = Convert.ToDouble(dr["MaxBackBook"]);
                cSettings.MinLayBook = Convert.ToDouble(dr["MinLayBook"]);
                cSettings.MinPlaceWinners = Convert.ToInt32(dr["MinPlaceWinners"]);
                cSettings.MaxPlaceWinners = Convert.ToInt32(dr["MaxPlaceWinners"]);
                // The loss and profit amounts, the loser and winner counts and the consecutive
                // counts are copied one to one, with no range checks. A negative stored value, for
                // example, passes through unchanged.
                cSettings.LossAmount = Convert.ToDouble(dr["LossAmount"]);
                cSettings.ProfitAmount = Convert.ToDouble(dr["ProfitAmount"]);
                cSettings.MaxLosers = Convert.ToInt32(dr["MaxLosers"]);
                cSettings.MaxWinners = Convert.ToInt32(dr["MaxWinners"]);
                cSettings.ConsecutiveLosers = Convert.ToInt32(dr["ConsecutiveLosers"]);
                cSettings.ConsecutiveWinners = Convert.ToInt32(dr["ConsecutiveWinners"]);
                cSettings.TrailingStop = Convert.ToBoolean(dr["TrailingStop"]);
                cSettings.BankIncrease = Convert.ToDouble(dr["BankIncrease"]);
                cSettings.BankPercIncrease = Convert.ToDouble(dr["BankPercIncrease"]);
                cSettings.BetonBSP = Convert.ToBoolean(dr["BetonBSP"]);
                // Both unsettled-bet limits are whole numbers read through Convert.ToInt32, so a
                // fractional stored value is rounded as described above for MinRunners.
                cSettings.UnsettledBetsAllowed = Convert.ToInt32(dr["UnsettledBetsAllowed"]);
                cSettings.UnsettledBetsAnySystem = Convert.ToInt32(dr["UnsettledBetsAnySystem"]);
                cSettings.TickOffset = Convert.ToInt32(dr["TickOffset"]);
                cSettings.SkipReserves = Convert.ToBoolean(dr["SkipReserves"]);
                cSettings.PriceBasis = dr["PriceBasis"].ToString();
                cSettings.KeepInplay = Convert.ToBoolean(dr["KeepInplay"]);
                cSettings.IncludeCommission = Convert.ToBoolean(dr["IncludeCommission"]);
                cSettings.UseResultsProfitLoss = Convert.ToBoolean(dr["UseResultsProfitLoss"]);
                // VirtualWalletAmount is copied from the row. It is separate from the totalBalance
                // passed to the ControlSettings constructor, which comes from this object rather
                // than from the source data.
                cSettings.VirtualWalletAmount = Convert.ToDouble(dr["VirtualWalletAmount"]);
                cSettings.PersistStaking = Convert.ToBoolean(dr["PersistStaking"]);
                cSettings.OutputBetCalcs = Convert.ToBoolean(dr["OutputBetCalcs"]);

                // Fixed
                cSettings.FixedStake = Convert.ToDouble(dr["FixedStake"]);

                // Every staking plan keeps its own prefixed block of columns, and every block is
                // copied whatever StakingPlanSelected holds. The export therefore carries the
                // settings of all plans, not only the active one.
                cSettings.PercBankStake_PercBank = Convert.ToDouble(dr["PercBankStake_PercBank"]);
                cSettings.PercBankStake_AdjustUpwardOnly = Convert.ToBoolean(dr["PercBankStake_AdjustUpwardOnly"]);

                // Recovery
                cSettings.RecoveryStake_InitialStake = Convert.ToDouble(dr["RecoveryStake_InitialStake"]);
                // The recovery factor is copied as a double and the cycle count as an integer,
                // with no check that either is positive.
                cSettings.RecoveryStake_Recovery = Convert.ToDouble(dr["RecoveryStake_Recovery"]);
                // Action values are plain text that this method passes through unchecked. Their
                // allowed values are decided by whatever code reads them from ControlSettings.
                cSettings.RecoveryStake_Action = dr["RecoveryStake_Action"].ToString();
                cSettings.RecoveryStake_Cycles = Convert.ToInt32(dr["RecoveryStake_Cycles"]);

                // Recovery 2
                cSettings.RecoveryStake2_InitialStake = Convert.ToDouble(dr["RecoveryStake2_InitialStake"]);
                cSettings.RecoveryStake2_Recovery = Convert.ToDouble(dr["RecoveryStake2_Recovery"]);
                cSettings.RecoveryStake2_Action = dr["RecoveryStake2_Action"].ToString();
                cSettings.RecoveryStake2_Cycles = Convert.ToInt32(dr["RecoveryStake2_Cycles"]);
                // Recovery 2 has the same four columns as Recovery plus BetsPerCycle. A source
                // table without that extra column fails the lookup, as with any missing name.
                cSettings.RecoveryStake2_BetsPerCycle = Convert.ToInt32(dr["RecoveryStake2_BetsPerCycle"]);

                // Fixed Liability Recovery
                cSettings.FixedLiabilityStake_Stake = Convert.ToDouble(dr["FixedLiabilityStake_Stake"]);
                cSettings.FixedLiabilityStake_Recovery = Convert.ToDouble(dr["FixedLiabilityStake_Recovery"]);
                cSettings.FixedLiabilityStake_Action = dr["FixedLiabilityStake_Action"].ToString();
                // Fixed Liability Recovery has the same shape as Recovery but names its base
                // amount Stake rather than InitialStake. The insert parameters use the same names,
                // so the two sides line up.
                cSettings.FixedLiabilityStake_Cycles = Convert.ToInt32(dr["FixedLiabilityStake_Cycles"]);

                // Target Liability
                cSettings.TargetLiabilityStake_Stake = Convert.ToDouble(dr["TargetLiabilityStake_Stake"]);

                // Percentage Bank Liability
                cSettings.PercBankLiabilityStake_PercStake = Convert.ToDouble(dr["PercBankLiabilityStake_PercStake"]);

                // Loss Pot Recovery
                cSettings.LossPotRecoveryStake_InitialStake = Convert.ToDouble(dr["LossPotRecoveryStake_InitialStake"]);
                // Here Recovery is read before Cycles and Action, while the insert adds Cycles
                // before Action. The parameters are matched by name, so that difference in order
                // has no effect.
                cSettings.LossPotRecoveryStake_Recovery = Convert.ToDouble(dr["LossPotRecoveryStake_Recovery"]);
                cSettings.LossPotRecoveryStake_Action = dr["LossPotRecoveryStake_Action"].ToString();
                cSettings.LossPotRecoveryStake_Cycles = Convert.ToInt32(dr["LossPotRecoveryStake_Cycles"]);
                // MaxLiability is the only extra column in this block compared with Recovery; it
                // is read as a double.
                cSettings.LossPotRecoveryStake_MaxLiability = Convert.ToDouble(dr["LossPotRecoveryStake_MaxLiability"]);

                // Fibonacci Sequence
                cSettings.FibonacciSequenceStake_InitialStake = Convert.ToDouble(dr["FibonacciSequenceStake_InitialStake"]);
                // Cycles is an integer and RevertAfterWin a flag. Both go through the same
                // conversions as the general settings, so a NULL in either stops the export.
                cSettings.FibonacciSequenceStake_Cycles = Convert.ToInt32(dr["FibonacciSequenceStake_Cycles"]);
                cSettings.FibonacciSequenceStake_Action = dr["FibonacciSequenceStake_Action"].ToString();
                cSettings.FibonacciSequenceStake_RevertAfterWin = Convert.ToBoolean(dr["FibonacciSequenceStake_RevertAfterWin"]);

                // Rensatix Staking Plan
                cSettings.RensatixStakingPlan_Band1LowOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band1LowOdds"]);
                cSettings.RensatixStakingPlan_Band1HighOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band1HighOdds"]);
                cSettings.RensatixStakingPlan_Band1PercBank = Convert.ToDouble(dr["RensatixStakingPlan_Band1PercBank"]);
                cSettings.RensatixStakingPlan_Band2LowOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band2LowOdds"]);
                cSettings.RensatixStakingPlan_Band2HighOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band2HighOdds"]);
                cSettings.RensatixStakingPlan_Band2PercBank = Convert.ToDouble(dr["RensatixStakingPlan_Band2PercBank"]);
                cSettings.RensatixStakingPlan_Band3LowOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band3LowOdds"]);
                cSettings.RensatixStakingPlan_Band3HighOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band3HighOdds"]);
                cSettings.RensatixStakingPlan_Band3PercBank = Convert.ToDouble(dr["RensatixStakingPlan_Band3PercBank"]);
                cSettings.RensatixStakingPlan_Band4LowOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band4LowOdds"]);
                cSettings.RensatixStakingPlan_Band4HighOdds = Convert.ToDouble(dr["RensatixStakingPlan_Band4HighOdds"]);
                cSettings.RensatixStakingPlan_Band4PercBank = Convert.ToDouble(dr["RensatixStakingPlan_Band4PercBank"]);

                // This plan has a single stake column, copied as a double.
                cSettings.Lay1to4StakingPlan_Stake = Convert.ToDouble(dr["Lay1to4StakingPlan_Stake"]);

                // Lay at 88
                cSettings.Lay88StakingPlan_Stake = Convert.ToDouble(dr["Lay88StakingPlan_Stake"]);
                // Both the fixed stake and the percentage are exported. Nothing here chooses
                // between them or requires one of them to be zero.
                cSettings.Lay88StakingPlan_StakePerc = Convert.ToDouble(dr["Lay88StakingPlan_StakePerc"]);

                // Target Profits
                cSettings.TargetProfitStakingPlan_InitialStake = Convert.ToDouble(dr["TargetProfitStakingPlan_InitialStake"]);
                cSettings.TargetProfitStakingPlan_Recovery = Convert.ToDouble(dr["TargetProfitStakingPlan_Recovery"]);
                // Cycles and BetsPerCycle are whole numbers, while the initial stake and recovery
                // are doubles. The block has the same five columns as Recovery 2.
                cSettings.TargetProfitStakingPlan_Cycles = Convert.ToInt32(dr["TargetProfitStakingPlan_Cycles"]);
                cSettings.TargetProfitStakingPlan_Action = dr["TargetProfitStakingPlan_Action"].ToString();
                cSettings.TargetProfitStakingPlan_BetsPerCycle = Convert.ToInt32(dr["TargetProfitStakingPlan_BetsPerCycle"]);

                // DAlembert
                cSettings.DAlembertStakingPlan_InitialStake = Convert.ToDouble(dr["DAlembertStakingPlan_InitialStake"]);
                // The reset limit is read as a double even though it sits beside a stake; a whole
                // number stored there converts to, for example, 5.0.
                cSettings.DAlembertStakingPlan_ResetLimit = Convert.ToDouble(dr["DAlembertStakingPlan_ResetLimit"]);

                // Profit Per Race
                cSettings.ProfitPerRaceStakingPlan_InitialStake = Convert.ToDouble(dr["ProfitPerRaceStakingPlan_InitialStake"]);

                // Retirement
                cSettings.RetirementStakingPlan_PercStake = Convert.ToDouble(dr["RetirementStakingPlan_PercStake"]);
                // The average odds are copied as stored; no check that they exceed 1 is made here.
                cSettings.RetirementStakingPlan_AvgOdds = Convert.ToDouble(dr["RetirementStakingPlan_AvgOdds"]);
                // The column name ends in AdjustUpwardsOnly, while the percentage-of-bank flag
                // above ends in AdjustUpwardOnly. Each lookup must use its own spelling exactly.
                cSettings.RetirementStakingPlan_AdjustUpwardsOnly = Convert.ToBoolean(dr["RetirementStakingPlan_AdjustUpwardsOnly"]);

                // Accumulator
                cSettings.AccumulatorStake_InitialStake = Convert.ToDouble(dr["AccumulatorStake_InitialStake"]);
                // WinnerBets is a whole-number count and MinimumOdds a double; both are copied
                // without range checks.
                cSettings.AccumulatorStake_WinnerBets = Convert.ToInt32(dr["AccumulatorStake_WinnerBets"]);
                cSettings.AccumulatorStake_MinimumOdds = Convert.ToDouble(dr["AccumulatorStake_MinimumOdds"]);
                cSettings.AccumulatorStake_AdjustLastWinnerBet = Convert.ToBoolean(dr["AccumulatorStake_AdjustLastWinnerBet"]);
                // AdjustLastWinnerBet and ProfitOnly are independent flags, and both are exported
                // as read.
                cSettings.AccumulatorStake_ProfitOnly = Convert.ToBoolean(dr["AccumulatorStake_ProfitOnly"]);

                // Custom Multiplier
                cSettings.CustomMultiplier_InitialStake = Convert.ToDouble(dr["CustomMultiplier_InitialStake"]);
                // The multiplier sequence is kept as one string. This method neither splits nor
                // validates it, so its format is carried over as the property returns it.
                cSettings.CustomMultiplierSequence = dr["CustomMultiplierSequence"].ToString();

                // SelectionOption is copied as text. It sits with the checked-item lists but does
                // not depend on them here.
                cSettings.SelectionOption = dr["SelectionOption"].ToString();
                // The checked-item columns are not assigned directly but passed to the
                // Load...CheckedItems methods. The insert later reads them back from the matching
                // ...Text properties, so the stored text is whatever those properties produce from
                // the loaded lists.
                cSettings.LoadCountryCheckedItems(dr["CountryCheckedItems"].ToString());
                cSettings.LoadEventCheckedItems(dr["EventTypeCheckedItems"].ToString());
                cSettings.LoadMarketCheckedItems(dr["MarketTypeCheckedItems"].ToString());
                cSettings.LoadFSFavsCheckedItems(dr["FSFavsCheckedItems"].ToString());
                cSettings.LoadFSExcFavsCheckedItems(dr["FSExcFavsCheckedItems"].ToString());
                // The source column and the insert parameter both use the spelling
                // oSOrderCheckedItems, with a lowercase first letter. The loader and the property
                // read back are spelled OSOrder.
                cSettings.LoadOSOrderCheckedItems(dr["oSOrderCheckedItems"].ToString());

                // This list also goes through a loader and is read back from
                // MultipleTrapStallCheckedItemsText for the insert, like the other checked-item
                // lists.
                cSettings.LoadMultipleTrapStallCheckedItems(dr["MultipleTrapStallCheckedItems"].ToString());

                // Both sequences are stored as plain strings and copied through their properties
                // without parsing.
                cSettings.TrapStallSequence = dr["TrapStallSequence"].ToString();
                cSettings.FavouriteSequence = dr["FavouriteSequence"].ToString();
                cSettings.WaitForTwoInRow = Convert.ToBoolean(dr["WaitForTwoInRow"]);
                // FirstTrapWin is filled from an integer here but written with GetValueOrDefault
                // below. If the property holds null at export time, 0 is stored.
                cSettings.FirstTrapWin = Convert.ToInt32(dr["FirstTrapWin"]);
                cSettings.ExtraScenariosFilter = dr["ExtraScenariosFilter"].ToString();
                // The record minimum and maximum are doubles, copied independently with no
                // ordering check between them.
                cSettings.ExtraScenariosRecordsMin = Convert.ToDouble(dr["ExtraScenariosRecordsMin"]);
                cSettings.ExtraScenariosRecordsMax = Convert.ToDouble(dr["ExtraScenariosRecordsMax"]);
                cSettings.ExtraScenarios2Filter = dr["ExtraScenarios2Filter"].ToString();
                // The second extra-scenarios filter also has a name column, which the first filter
                // lacks. Both are text copied through ToString.
                cSettings.ExtraScenarios2Name = dr["ExtraScenarios2Name"].ToString();
                cSettings.CycleSimLive_Active = Convert.ToBoolean(dr["CycleSimLive_Active"]);
                // CycleSimLive_Cycles is a whole number. StartWith is text and
                // ResetStakingOnCycleChange is a flag, each converted like the general settings.
                cSettings.CycleSimLive_Cycles = Convert.ToInt32(dr["CycleSimLive_Cycles"]);
                cSettings.CycleSimLive_StartWith = dr["CycleSimLive_StartWith"].ToString();
                cSettings.CycleSimLive_ResetStakingOnCycleChange = Convert.ToBoolean(dr["CycleSimLive_ResetStakingOnCycleChange"]);

                // The _Sim_ columns and the _Liv_ columns below form two parallel sets of ten
                // values with the same layout. Each set holds a profit figure, two balances, four
                // counts, a bet number and two amounts to recover, and both sets are exported
                // exactly as they stand in the source row.
                cSettings.CycleSimLive_Sim_PL = Convert.ToDouble(dr["CycleSimLive_Sim_PL"]);
                cSettings.CycleSimLive_Sim_Balance1 = Convert.ToDouble(dr["CycleSimLive_Sim_Balance1"]);
                cSettings.CycleSimLive_Sim_Balance2 = Convert.ToDouble(dr["CycleSimLive_Sim_Balance2"]);
                cSettings.CycleSimLive_Sim_Wins = Convert.ToInt32(dr["CycleSimLive_Sim_Wins"]);
                cSettings.CycleSimLive_Sim_Losses = Convert.ToInt32(dr["CycleSimLive_Sim_Losses"]);
                cSettings.CycleSimLive_Sim_WinsConsec = Convert.ToInt32(dr["CycleSimLive_Sim_WinsConsec"]);
                cSettings.CycleSimLive_Sim_LossesConsec = Convert.ToInt32(dr["CycleSimLive_Sim_LossesConsec"]);
                cSettings.CycleSimLive_Sim_BetNo = Convert.ToInt32(dr["CycleSimLive_Sim_BetNo"]);
                cSettings.CycleSimLive_Sim_ToRecoverTotal = Convert.ToDouble(dr["CycleSimLive_Sim_ToRecoverTotal"]);
                cSettings.CycleSimLive_Sim_ToRecoverInCycle = Convert.ToDouble(dr["CycleSimLive_Sim_ToRecoverInCycle"]);

                // The _Liv_ set mirrors the _Sim_ set above field for field, so a column added to
                // one set needs its counterpart here and in the insert.
                cSettings.CycleSimLive_Liv_PL = Convert.ToDouble(dr["CycleSimLive_Liv_PL"]);
                cSettings.CycleSimLive_Liv_Balance1 = Convert.ToDouble(dr["CycleSimLive_Liv_Balance1"]);
                cSettings.CycleSimLive_Liv_Balance2 = Convert.ToDouble(dr["CycleSimLive_Liv_Balance2"]);
                cSettings.CycleSimLive_Liv_Wins = Convert.ToInt32(dr["CycleSimLive_Liv_Wins"]);
                cSettings.CycleSimLive_Liv_Losses = Convert.ToInt32(dr["CycleSimLive_Liv_Losses"]);
                cSettings.CycleSimLive_Liv_WinsConsec = Convert.ToInt32(dr["CycleSimLive_Liv_WinsConsec"]);
                cSettings.CycleSimLive_Liv_LossesConsec = Convert.ToInt32(dr["CycleSimLive_Liv_LossesConsec"]);
                cSettings.CycleSimLive_Liv_BetNo = Convert.ToInt32(dr["CycleSimLive_Liv_BetNo"]);
                cSettings.CycleSimLive_Liv_ToRecoverTotal = Convert.ToDouble(dr["CycleSimLive_Liv_ToRecoverTotal"]);
                cSettings.CycleSimLive_Liv_ToRecoverInCycle = Convert.ToDouble(dr["CycleSimLive_Liv_ToRecoverInCycle"]);

                // Fibonacci 1-5
                cSettings.Fibonacci15StepStake_InitialStake = Convert.ToDouble(dr["Fibonacci15StepStake_InitialStake"]);
                // Fibonacci 1-5 repeats the Fibonacci Sequence block under its own column prefix,
                // so the two plans keep separate values.
                cSettings.Fibonacci15StepStake_Cycles = Convert.ToInt32(dr["Fibonacci15StepStake_Cycles"]);
                cSettings.Fibonacci15StepStake_Action = dr["Fibonacci15StepStake_Action"].ToString();
                cSettings.Fibonacci15StepStake_RevertAfterWin = Convert.ToBoolean(dr["Fibonacci15StepStake_RevertAfterWin"]);

                // Kelly Staking Plans
                cSettings.KellyStake_StartingBalance = Convert.ToDouble(dr["KellyStake_StartingBalance"]);
                // These values are copied without range checks; for example, a divisor of 0 or a
                // win probability outside 0 to 1 passes through unchanged.
                cSettings.KellyStake_Divisor = Convert.ToDouble(dr["KellyStake_Divisor"]);
                cSettings.KellyStake_WinProbability = Convert.ToDouble(dr["KellyStake_WinProbability"]);

                // Kelly Lay Staking Plans
                cSettings.KellyLayStake_StartingBalance = Convert.ToDouble(dr["KellyLayStake_StartingBalance"]);
                cSettings.KellyLayStake_Divisor = Convert.ToDouble(dr["KellyLayStake_Divisor"]);
                cSettings.KellyLayStake_WinProbability = Convert.ToDouble(dr["KellyLayStake_WinProbability"]);
                // The lay variant adds StakeOrLiability, a text column copied verbatim, to the
                // three Kelly fields above.
                cSettings.KellyLayStake_StakeOrLiability = dr["KellyLayStake_StakeOrLiability"].ToString();

                // Consecutive Wins
                cSettings.ConsecutiveWins_InitialStake = Convert.ToDouble(dr["ConsecutiveWins_InitialStake"]);
                // The consecutive-wins sequence is a single string, like the custom multiplier
                // sequence, and is copied without being parsed.
                cSettings.ConsecutiveWinsSequence = dr["ConsecutiveWinsSequence"].ToString();
                cSettings.ConsecutiveWins_CycleTarget = Convert.ToInt32(dr["ConsecutiveWins_CycleTarget"]);
                // CycleTarget is a whole number and StayAtMax a flag.
                cSettings.ConsecutiveWins_StayAtMax = Convert.ToBoolean(dr["ConsecutiveWins_StayAtMax"]);

                // Max book accross selections
                cSettings.MaxBookOfSelections = Convert.ToDouble(dr["MaxBookOfSelections"]);

                // Lay percentage up / down
                cSettings.LayPercentUpDown_StartingBalance = Convert.ToDouble(dr["LayPercentUpDown_StartingBalance"]);
                // The starting balance, stake percentage and the two win or lose adjustments are
                // all doubles, copied as stored.
                cSettings.LayPercentUpDown_StakePercent = Convert.ToDouble(dr["LayPercentUpDown_StakePercent"]);
                cSettings.LayPercentUpDown_IfBetWins = Convert.ToDouble(dr["LayPercentUpDown_IfBetWins"]);
                cSettings.LayPercentUpDown_IfBetLoses = Convert.ToDouble(dr["LayPercentUpDown_IfBetLoses"]);

                // One Point
                cSettings.OnePoint_StakePercentage = Convert.ToDouble(dr["OnePoint_StakePercentage"]);
                // The percentage is exported whether or not UseFixedPercentage is set.
                cSettings.OnePoint_UseFixedPercentage = Convert.ToBoolean(dr["OnePoint_UseFixedPercentage"]);

                cSettings.ProConservative_Target = Convert.ToDouble(dr["ProConservative_Target"]);
                cSettings.ProConservative_Divisor = Convert.ToDouble(dr["ProConservative_Divisor"]);
                // TLMultiplier and TLDivideBy4 are whole numbers, while the other ProConservative
                // values are doubles. A real stored in either column is rounded by
                // Convert.ToInt32; for example, 1.5 becomes 2 and 2.5 becomes 2.
                cSettings.ProConservative_TLMultiplier = Convert.ToInt32(dr["ProConservative_TLMultiplier"]);
                cSettings.ProConservative_TLDivideBy4 = Convert.ToInt32(dr["ProConservative_TLDivideBy4"]);
                cSettings.ProConservative_MaxSeriesProfit = Convert.ToDouble(dr["ProConservative_MaxSeriesProfit"]);
                cSettings.ProConservative_MinStake = Convert.ToDouble(dr["ProConservative_MinStake"]);
                cSettings.ProConservative_MaxStake = Convert.ToDouble(dr["ProConservative_MaxStake"]);

                // StakingPlanSelected is read last but bound among the general settings in the
                // insert. Because the parameters are named, its position in either list does not
                // matter.
                cSettings.StakingPlanSelected = dr["StakingPlanSelected"].ToString();
                #endregion

                // The export file is opened only after the whole row has been mapped, so a
                // conversion failure above leaves it untouched. If exportFilename does not exist,
                // System.Data.SQLite by default creates an empty database at that path on Open.
                using (SQLiteConnection db = new SQLiteConnection("Data Source=" + exportFilename + ";Version=3;"))
                {
                    db.Open();

                    // The setup statement and the insert commit together. If the insert throws,
                    // disposing the uncommitted transaction rolls back both, leaving no new row in
                    // the file.
                    using (SQLiteTransaction sqTransaction = db.BeginTransaction())
                    {
                        using (SQLiteCommand com = new SQLiteCommand(sqlCreateTable, db))
                        {
                            com.CommandType = CommandType.Text;
                            // The same setup statement used on the source runs here first, with no
                            // parameters attached, so the export file is prepared by it before the
                            // insert targets it.
                            com.ExecuteNonQuery();

                            // Reusing the command replaces only its text. The parameter collection
                            // is empty at this point because none were added while it held
                            // sqlCreateTable.
                            com.CommandText = sqlInsert;
                            // @Instance is bound to this object's instanceName rather than to a
                            // value from the row, so the exported row carries the exporting
                            // instance's name, the same one the select filtered on.
                            com.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
                            // SQLiteParameter values are matched to sqlInsert placeholders by
                            // name, so these Add calls need not follow the column order. Every
                            // placeholder in sqlInsert needs a parameter with exactly the same
                            // name.
                            com.Parameters.Add(new SQLiteParameter("@SystemIndex", cSettings.SystemIndex));
                            com.Parameters.Add(new SQLiteParameter("@SystemNotes", cSettings.SystemNotes));
                            com.Parameters.Add(new SQLiteParameter("@SystemActive", cSettings.SystemActive));
                            // The three lists come from their ...Text properties, which hold the
                            // form produced after the Load calls above, not the raw column text.
                            com.Parameters.Add(new SQLiteParameter("@CountryCheckedItems", cSettings.CountryCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@EventTypeCheckedItems", cSettings.EventTypeCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@MarketTypeCheckedItems", cSettings.MarketTypeCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@BetType", cSettings.BetType));
                            com.Parameters.Add(new SQLiteParameter("@BetTimeOption", cSettings.BetTimeOption));
                            com.Parameters.Add(new SQLiteParameter("@BetTimeStart", cSettings.BetTimeStart));
                            com.Parameters.Add(new SQLiteParameter("@BetTimeEnd", cSettings.BetTimeEnd));
                            com.Parameters.Add(new SQLiteParameter("@MinOdds", cSettings.MinOdds));
                            com.Parameters.Add(new SQLiteParameter("@MaxOdds", cSettings.MaxOdds));
                            com.Parameters.Add(new SQLiteParameter("@MinPercentMoney", cSettings.MinPercentMoney));
                            com.Parameters.Add(new SQLiteParameter("@MaxPercentMoney", cSettings.MaxPercentMoney));
                            // Flags are handed to SQLite as bool values and numbers as their .NET
                            // types; the provider decides how each is stored in the export file.
                            com.Parameters.Add(new SQLiteParameter("@FixedPriceBetEnabled", cSettings.FixedPriceBetEnabled));
                            com.Parameters.Add(new SQLiteParameter("@FixedPriceBet", cSettings.FixedPriceBet));
                            com.Parameters.Add(new SQLiteParameter("@MinRunners", cSettings.MinRunners));
                            com.Parameters.Add(new SQLiteParameter("@MaxRunners", cSettings.MaxRunners));
                            com.Parameters.Add(new SQLiteParameter("@MaxBackLayPriceRatio", cSettings.MaxBackLayPriceRatio));
                            com.Parameters.Add(new SQLiteParameter("@MaxStakeLiability", cSettings.MaxStakeLiability));
                            com.Parameters.Add(new SQLiteParameter("@MinNumberofBets", cSettings.MinNumberofBets));
                            com.Parameters.Add(new SQLiteParameter("@MaxNumberOfBets", cSettings.MaxNumberOfBets));
                            com.Parameters.Add(new SQLiteParameter("@MinAmountMatched", cSettings.MinAmountMatched));
                            com.Parameters.Add(new SQLiteParameter("@MaxBackBook", cSettings.MaxBackBook));
                            com.Parameters.Add(new SQLiteParameter("@MinLayBook", cSettings.MinLayBook));
                            com.Parameters.Add(new SQLiteParameter("@MinPlaceWinners", cSettings.MinPlaceWinners));
                            com.Parameters.Add(new SQLiteParameter("@MaxPlaceWinners", cSettings.MaxPlaceWinners));
                            com.Parameters.Add(new SQLiteParameter("@LossAmount", cSettings.LossAmount));
                            com.Parameters.Add(new SQLiteParameter("@ProfitAmount", cSettings.ProfitAmount));
                            com.Parameters.Add(new SQLiteParameter("@MaxLosers", cSettings.MaxLosers));
                            com.Parameters.Add(new SQLiteParameter("@MaxWinners", cSettings.MaxWinners));
                            com.Parameters.Add(new SQLiteParameter("@ConsecutiveLosers", cSettings.ConsecutiveLosers));
                            com.Parameters.Add(new SQLiteParameter("@ConsecutiveWinners", cSettings.ConsecutiveWinners));
                            com.Parameters.Add(new SQLiteParameter("@TrailingStop", cSettings.TrailingStop));
                            com.Parameters.Add(new SQLiteParameter("@BankIncrease", cSettings.BankIncrease));
                            com.Parameters.Add(new SQLiteParameter("@BankPercIncrease", cSettings.BankPercIncrease));
                            com.Parameters.Add(new SQLiteParameter("@BetonBSP", cSettings.BetonBSP));
                            com.Parameters.Add(new SQLiteParameter("@UnsettledBetsAllowed", cSettings.UnsettledBetsAllowed));
                            com.Parameters.Add(new SQLiteParameter("@UnsettledBetsAnySystem", cSettings.UnsettledBetsAnySystem));
                            com.Parameters.Add(new SQLiteParameter("@TickOffset", cSettings.TickOffset));
                            com.Parameters.Add(new SQLiteParameter("@SkipReserves", cSettings.SkipReserves));
                            com.Parameters.Add(new SQLiteParameter("@PriceBasis", cSettings.PriceBasis));
                            com.Parameters.Add(new SQLiteParameter("@KeepInplay", cSettings.KeepInplay));
                            com.Parameters.Add(new SQLiteParameter("@IncludeCommission", cSettings.IncludeCommission));
                            com.Parameters.Add(new SQLiteParameter("@UseResultsProfitLoss", cSettings.UseResultsProfitLoss));
                            com.Parameters.Add(new SQLiteParameter("@VirtualWalletAmount", cSettings.VirtualWalletAmount));
                            // StakingPlanSelected is bound here, among the general settings, while
                            // it was the last value read from the source row.
                            com.Parameters.Add(new SQLiteParameter("@StakingPlanSelected", cSettings.StakingPlanSelected));
                            com.Parameters.Add(new SQLiteParameter("@PersistStaking", cSettings.PersistStaking));
                            com.Parameters.Add(new SQLiteParameter("@OutputBetCalcs", cSettings.OutputBetCalcs));
                            
                            // Fixed stake
                            com.Parameters.Add(new SQLiteParameter("@FixedStake", cSettings.FixedStake));

                            // Percentage of bank stake
                            com.Parameters.Add(new SQLiteParameter("@PercBankStake_PercBank", cSettings.PercBankStake_PercBank));
                            // Each staking plan's block below mirrors the order of the read blocks
                            // above, apart from a few swapped pairs that named binding makes
                            // harmless.
                            com.Parameters.Add(new SQLiteParameter("@PercBankStake_AdjustUpwardOnly", cSettings.PercBankStake_AdjustUpwardOnly));

                            // Recovery
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake_InitialStake", cSettings.RecoveryStake_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake_Recovery", cSettings.RecoveryStake_Recovery));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake_Action", cSettings.RecoveryStake_Action));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake_Cycles", cSettings.RecoveryStake_Cycles));

                            // Recovery 2
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake2_InitialStake", cSettings.RecoveryStake2_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake2_Recovery", cSettings.RecoveryStake2_Recovery));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake2_Action", cSettings.RecoveryStake2_Action));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake2_Cycles", cSettings.RecoveryStake2_Cycles));
                            com.Parameters.Add(new SQLiteParameter("@RecoveryStake2_BetsPerCycle", cSettings.RecoveryStake2_BetsPerCycle));

                            // Fixed Liability Recovery
                            com.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Stake", cSettings.FixedLiabilityStake_Stake));
                            com.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Recovery", cSettings.FixedLiabilityStake_Recovery));
                            com.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Action", cSettings.FixedLiabilityStake_Action));
                            com.Parameters.Add(new SQLiteParameter("@FixedLiabilityStake_Cycles", cSettings.FixedLiabilityStake_Cycles));

                            // Target Liability
                            com.Parameters.Add(new SQLiteParameter("@TargetLiabilityStake_Stake", cSettings.TargetLiabilityStake_Stake));

                            // Percentage Bank Liability
                            com.Parameters.Add(new SQLiteParameter("@PercBankLiabilityStake_PercStake", cSettings.PercBankLiabilityStake_PercStake));

                            // Loss Pot Recovery
                            com.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_InitialStake", cSettings.LossPotRecoveryStake_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_Recovery", cSettings.LossPotRecoveryStake_Recovery));
                            // Cycles is added before Action here, the reverse of the read order
                            // above; the named match keeps each value in its own column.
                            com.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_Cycles", cSettings.LossPotRecoveryStake_Cycles));
                            com.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_Action", cSettings.LossPotRecoveryStake_Action));
                            com.Parameters.Add(new SQLiteParameter("@LossPotRecoveryStake_MaxLiability", cSettings.LossPotRecoveryStake_MaxLiability));

                            // Fibonacci Sequence
                            com.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_InitialStake", cSettings.FibonacciSequenceStake_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_Cycles", cSettings.FibonacciSequenceStake_Cycles));
                            com.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_Action", cSettings.FibonacciSequenceStake_Action));
                            com.Parameters.Add(new SQLiteParameter("@FibonacciSequenceStake_RevertAfterWin", cSettings.FibonacciSequenceStake_RevertAfterWin));

                            // Rensatix Staking Plan
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band1LowOdds", cSettings.RensatixStakingPlan_Band1LowOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band1HighOdds", cSettings.RensatixStakingPlan_Band1HighOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band1PercBank", cSettings.RensatixStakingPlan_Band1PercBank));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band2LowOdds", cSettings.RensatixStakingPlan_Band2LowOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band2HighOdds", cSettings.RensatixStakingPlan_Band2HighOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band2PercBank", cSettings.RensatixStakingPlan_Band2PercBank));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band3LowOdds", cSettings.RensatixStakingPlan_Band3LowOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band3HighOdds", cSettings.RensatixStakingPlan_Band3HighOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band3PercBank", cSettings.RensatixStakingPlan_Band3PercBank));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band4LowOdds", cSettings.RensatixStakingPlan_Band4LowOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band4HighOdds", cSettings.RensatixStakingPlan_Band4HighOdds));
                            com.Parameters.Add(new SQLiteParameter("@RensatixStakingPlan_Band4PercBank", cSettings.RensatixStakingPlan_Band4PercBank));

                            // Lay1to4 is the one plan here with no block heading; its single stake
                            // parameter is bound like the others.
                            com.Parameters.Add(new SQLiteParameter("@Lay1to4StakingPlan_Stake", cSettings.Lay1to4StakingPlan_Stake));

                            // Lay at 88
                            com.Parameters.Add(new SQLiteParameter("@Lay88StakingPlan_Stake", cSettings.Lay88StakingPlan_Stake));
                            com.Parameters.Add(new SQLiteParameter("@Lay88StakingPlan_StakePerc", cSettings.Lay88StakingPlan_StakePerc));

                            // Target Profits
                            com.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_InitialStake", cSettings.TargetProfitStakingPlan_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_Recovery", cSettings.TargetProfitStakingPlan_Recovery));
                            com.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_Cycles", cSettings.TargetProfitStakingPlan_Cycles));
                            com.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_Action", cSettings.TargetProfitStakingPlan_Action));
                            com.Parameters.Add(new SQLiteParameter("@TargetProfitStakingPlan_BetsPerCycle", cSettings.TargetProfitStakingPlan_BetsPerCycle));

                            // DAlembert
                            com.Parameters.Add(new SQLiteParameter("@DAlembertStakingPlan_InitialStake", cSettings.DAlembertStakingPlan_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@DAlembertStakingPlan_ResetLimit", cSettings.DAlembertStakingPlan_ResetLimit));

                            // Profit Per Race
                            com.Parameters.Add(new SQLiteParameter("@ProfitPerRaceStakingPlan_InitialStake", cSettings.ProfitPerRaceStakingPlan_InitialStake));

                            // Retirement
                            com.Parameters.Add(new SQLiteParameter("@RetirementStakingPlan_PercStake", cSettings.RetirementStakingPlan_PercStake));
                            com.Parameters.Add(new SQLiteParameter("@RetirementStakingPlan_AvgOdds", cSettings.RetirementStakingPlan_AvgOdds));
                            com.Parameters.Add(new SQLiteParameter("@RetirementStakingPlan_AdjustUpwardsOnly", cSettings.RetirementStakingPlan_AdjustUpwardsOnly));

                            // Accumulator
                            com.Parameters.Add(new SQLiteParameter("@AccumulatorStake_InitialStake", cSettings.AccumulatorStake_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@AccumulatorStake_WinnerBets", cSettings.AccumulatorStake_WinnerBets));
                            com.Parameters.Add(new SQLiteParameter("@AccumulatorStake_MinimumOdds", cSettings.AccumulatorStake_MinimumOdds));
                            com.Parameters.Add(new SQLiteParameter("@AccumulatorStake_AdjustLastWinnerBet", cSettings.AccumulatorStake_AdjustLastWinnerBet));
                            com.Parameters.Add(new SQLiteParameter("@AccumulatorStake_ProfitOnly", cSettings.AccumulatorStake_ProfitOnly));

                            // Custom Multiplier
                            com.Parameters.Add(new SQLiteParameter("@CustomMultiplier_InitialStake", cSettings.CustomMultiplier_InitialStake));
                            // The sequence string is bound exactly as the property returns it.
                            com.Parameters.Add(new SQLiteParameter("@CustomMultiplierSequence", cSettings.CustomMultiplierSequence));

                            com.Parameters.Add(new SQLiteParameter("@SelectionOption", cSettings.SelectionOption));
                            // The two favourites lists and the order list are written from their
                            // ...Text properties, matching the loaders called during the read.
                            com.Parameters.Add(new SQLiteParameter("@FSFavsCheckedItems", cSettings.FSFavsCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@FSExcFavsCheckedItems", cSettings.FSExcFavsCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@oSOrderCheckedItems", cSettings.OSOrderCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@TrapStallSequence", cSettings.TrapStallSequence));
                            com.Parameters.Add(new SQLiteParameter("@FavouriteSequence", cSettings.FavouriteSequence));
                            com.Parameters.Add(new SQLiteParameter("@MultipleTrapStallCheckedItems", cSettings.MultipleTrapStallCheckedItemsText));
                            com.Parameters.Add(new SQLiteParameter("@WaitForTwoInRow", cSettings.WaitForTwoInRow));
                            // GetValueOrDefault turns a null FirstTrapWin into 0, so this column
                            // never receives NULL from this method.
                            com.Parameters.Add(new SQLiteParameter("@FirstTrapWin", cSettings.FirstTrapWin.GetValueOrDefault()));
                            com.Parameters.Add(new SQLiteParameter("@ExtraScenariosFilter", cSettings.ExtraScenariosFilter));
                            com.Parameters.Add(new SQLiteParameter("@ExtraScenariosRecordsMin", cSettings.ExtraScenariosRecordsMin));
                            com.Parameters.Add(new SQLiteParameter("@ExtraScenariosRecordsMax", cSettings.ExtraScenariosRecordsMax));
                            com.Parameters.Add(new SQLiteParameter("@ExtraScenarios2Filter", cSettings.ExtraScenarios2Filter));
                            com.Parameters.Add(new SQLiteParameter("@ExtraScenarios2Name", cSettings.ExtraScenarios2Name));
                            // The four CycleSimLive configuration values are bound before the two
                            // ten-value counter sets that follow.
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Active", cSettings.CycleSimLive_Active));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Cycles", cSettings.CycleSimLive_Cycles));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_StartWith", cSettings.CycleSimLive_StartWith));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_ResetStakingOnCycleChange", cSettings.CycleSimLive_ResetStakingOnCycleChange));


                            // The _Sim_ set is bound in the same field order as it was read.
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_PL", cSettings.CycleSimLive_Sim_PL));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Balance1", cSettings.CycleSimLive_Sim_Balance1));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Balance2", cSettings.CycleSimLive_Sim_Balance2));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Wins", cSettings.CycleSimLive_Sim_Wins));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_Losses", cSettings.CycleSimLive_Sim_Losses));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_WinsConsec", cSettings.CycleSimLive_Sim_WinsConsec));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_LossesConsec", cSettings.CycleSimLive_Sim_LossesConsec));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_BetNo", cSettings.CycleSimLive_Sim_BetNo));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_ToRecoverTotal", cSettings.CycleSimLive_Sim_ToRecoverTotal));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Sim_ToRecoverInCycle", cSettings.CycleSimLive_Sim_ToRecoverInCycle));

                            // The _Liv_ set follows with the same ten names, so both sets reach
                            // the export row intact.
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_PL", cSettings.CycleSimLive_Liv_PL));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Balance1", cSettings.CycleSimLive_Liv_Balance1));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Balance2", cSettings.CycleSimLive_Liv_Balance2));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Wins", cSettings.CycleSimLive_Liv_Wins));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_Losses", cSettings.CycleSimLive_Liv_Losses));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_WinsConsec", cSettings.CycleSimLive_Liv_WinsConsec));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_LossesConsec", cSettings.CycleSimLive_Liv_LossesConsec));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_BetNo", cSettings.CycleSimLive_Liv_BetNo));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_ToRecoverTotal", cSettings.CycleSimLive_Liv_ToRecoverTotal));
                            com.Parameters.Add(new SQLiteParameter("@CycleSimLive_Liv_ToRecoverInCycle", cSettings.CycleSimLive_Liv_ToRecoverInCycle));
                            
                            // Fibonacci 1 - 5
                            com.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_InitialStake", cSettings.Fibonacci15StepStake_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_Cycles", cSettings.Fibonacci15StepStake_Cycles));
                            com.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_Action", cSettings.Fibonacci15StepStake_Action));
                            com.Parameters.Add(new SQLiteParameter("@Fibonacci15StepStake_RevertAfterWin", cSettings.Fibonacci15StepStake_RevertAfterWin));

                            // Kelly Staking Plans
                            com.Parameters.Add(new SQLiteParameter("@KellyStake_StartingBalance", cSettings.KellyStake_StartingBalance));
                            com.Parameters.Add(new SQLiteParameter("@KellyStake_Divisor", cSettings.KellyStake_Divisor));
                            // Kelly parameters are bound unchanged; any range rules are left to
                            // the code that uses them.
                            com.Parameters.Add(new SQLiteParameter("@KellyStake_WinProbability", cSettings.KellyStake_WinProbability));

                            // Kelly Lay Staking Plans
                            com.Parameters.Add(new SQLiteParameter("@KellyLayStake_StartingBalance", cSettings.KellyLayStake_StartingBalance));
                            com.Parameters.Add(new SQLiteParameter("@KellyLayStake_Divisor", cSettings.KellyLayStake_Divisor));
                            com.Parameters.Add(new SQLiteParameter("@KellyLayStake_WinProbability", cSettings.KellyLayStake_WinProbability));
                            // StakeOrLiability goes out as the text read from the source.
                            com.Parameters.Add(new SQLiteParameter("@KellyLayStake_StakeOrLiability", cSettings.KellyLayStake_StakeOrLiability));

                            // Consecutive Wins
                            com.Parameters.Add(new SQLiteParameter("@ConsecutiveWins_InitialStake", cSettings.ConsecutiveWins_InitialStake));
                            com.Parameters.Add(new SQLiteParameter("@ConsecutiveWinsSequence", cSettings.ConsecutiveWinsSequence));
                            com.Parameters.Add(new SQLiteParameter("@ConsecutiveWins_CycleTarget", cSettings.ConsecutiveWins_CycleTarget));
                            // StayAtMax is bound as a bool like the other flags.
                            com.Parameters.Add(new SQLiteParameter("@ConsecutiveWins_StayAtMax", cSettings.ConsecutiveWins_StayAtMax));

                            // Max book accross selections
                            com.Parameters.Add(new SQLiteParameter("@MaxBookOfSelections", cSettings.MaxBookOfSelections));

                            // Lay percentage up / down
                            com.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_StartingBalance", cSettings.LayPercentUpDown_StartingBalance));
                            com.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_StakePercent", cSettings.LayPercentUpDown_StakePercent));
                            com.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_IfBetWins", cSettings.LayPercentUpDown_IfBetWins));
                            // Both adjustment values are bound as doubles.
                            com.Parameters.Add(new SQLiteParameter("@LayPercentUpDown_IfBetLoses", cSettings.LayPercentUpDown_IfBetLoses));

                            // One Point
                            com.Parameters.Add(new SQLiteParameter("@OnePoint_StakePercentage", cSettings.OnePoint_StakePercentage));
                            com.Parameters.Add(new SQLiteParameter("@OnePoint_UseFixedPercentage", cSettings.OnePoint_UseFixedPercentage));

                            com.Parameters.Add(new SQLiteParameter("@ProConservative_Target", cSettings.ProConservative_Target));
                            com.Parameters.Add(new SQLiteParameter("@ProConservative_Divisor", cSettings.ProConservative_Divisor));
                            com.Parameters.Add(new SQLiteParameter("@ProConservative_TLMultiplier", cSettings.ProConservative_TLMultiplier));
                            com.Parameters.Add(new SQLiteParameter("@ProConservative_TLDivideBy4", cSettings.ProConservative_TLDivideBy4));
                            com.Parameters.Add(new SQLiteParameter("@ProConservative_MaxSeriesProfit", cSettings.ProConservative_MaxSeriesProfit));
                            com.Parameters.Add(new SQLiteParameter("@ProConservative_MinStake", cSettings.ProConservative_MinStake));
                            // ProConservative is the last block bound. A parameter added after
                            // this point still goes out with this insert, since binding is by
                            // name.
                            com.Parameters.Add(new SQLiteParameter("@ProConservative_MaxStake", cSettings.ProConservative_MaxStake));

                            // A single ExecuteNonQuery writes the whole system as one row, and
                            // each call of this method issues exactly one insert against the
                            // export file.
                            com.ExecuteNonQuery();
                        }
                        // Nothing reaches the export file until this commit succeeds.
                        sqTransaction.Commit();
                    }
                }
                
            }
        }
    }
}
