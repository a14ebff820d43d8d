/*
 * Loads, seeds and updates this instance's trading-system settings in a SQLite database file. The
 * main constructor stores the exchange, balance and instance name and builds
 * CurrentControlSettings. It then calls LoadSystemSettings, which creates the table if needed and
 * selects the instance's rows; when there are none, it inserts a row built from
 * DefaultSystemParameters and selects again, and the rows go to UpdateObservableCollection.
 * UpdateAndSaveSimWallet writes one system's virtual wallet amount back for the same instance.
 * Each database method opens its own connection to baseDir plus fileName and runs its statements
 * inside one transaction.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using HtmlAgilityPack;
using MathNet.Numerics;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Timers;
using System.Windows;
using System.Xml.Serialization;
using System.Web;
using System.Data.SQLite;

namespace BetBotPro.Settings
{
	public partial class SystemSettings: NotifyPropertyBase
	{
		public SystemSettings(Exchange ex, double totalBalance, string instance)
		{
			// The fields are assigned before any loading because LoadSystemSettings filters and
			// seeds rows by instanceName. LoadCurrentControlSettings(0) runs last, after the
			// system rows have been read and passed to UpdateObservableCollection.
			instanceName = instance;
			exchange = ex;
			this.totalBalance = totalBalance;
			
			// CurrentControlSettings is built from the same exchange, balance and instance before
			// any settings are read from the database.
			CurrentControlSettings = new ControlSettings(exchange, this.totalBalance, instance);

			LoadSystemSettings();
			LoadCurrentControlSettings(0);
		} // SystemSettings()

		/// <summary>
		/// Gives the table SQL and default parameters only; nothing is loaded.
		/// </summary>
		public SystemSettings()
		{
		}

		/// <summary>
		/// Stores balance as the VirtualWalletAmount of the row matched by instanceName and
		/// systemIndex, using sqlUpdateWallet. The table-creation statement runs first on the same
		/// command, so the update never meets a missing table on a new database file. Both
		/// statements share one transaction and are committed together.
		/// </summary>
		private void UpdateAndSaveSimWallet(int systemIndex, double balance)
		{
			// The folder is created first because opening the connection can create a missing
			// database file but not its directory.
			if (!Directory.Exists(baseDir))
			{
				Directory.CreateDirectory(baseDir);
			}
			DataTable dt = new DataTable();

			// The path is baseDir and fileName joined with no separator added, so baseDir must end
			// in one for the file to sit inside that folder.
			using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + baseDir + fileName + ";Version=3;"))
			{
				conn.Open();
				using (SQLiteTransaction tran = conn.BeginTransaction())
				{
					using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
					{
						cmd.CommandType = CommandType.Text;
						cmd.ExecuteNonQuery();

						// The same command object is reused: changing CommandText swaps the
						// statement. The three parameters are added only after the create-table
						// run, which takes none.
						cmd.CommandText = sqlUpdateWallet;
						cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
						cmd.Parameters.Add(new SQLiteParameter("@SystemIndex", systemIndex));
						cmd.Parameters.Add(new SQLiteParameter("@VirtualWalletAmount", balance));

						cmd.ExecuteNonQuery();
					}
					// Without this commit the transaction is disposed uncommitted when the using
					// block ends, and the update is rolled back. The same happens if an exception
					// leaves the block first.
					tran.Commit();
				}
			}
		} // UpdateAndSaveSimWallet()

		/// <summary>
		/// Reads every settings row for instanceName into a DataTable, seeding a default row first
		/// when the instance has none, and hands the table to UpdateObservableCollection.
		/// </summary>
		private void LoadSystemSettings()
		{
			if (!Directory.Exists(baseDir))
			{
				Directory.CreateDirectory(baseDir);
			}
			// dt collects the selected rows and stays usable after the connection closes.
			DataTable dt = new DataTable();

			using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + baseDir + fileName + ";Version=3;"))
			{
				conn.Open();
				using (SQLiteTransaction tran = conn.BeginTransaction())
				{
					// sqlCreateTable runs before the select so that a brand-new database file gets
					// its table inside the same transaction.
					using (SQLiteCommand cmd = new SQLiteCommand(sqlCreateTable, conn))
					{
						cmd.CommandType = CommandType.Text;
						cmd.ExecuteNonQuery();
						
						// The loop repeats until a select returns rows. On a fresh instance the
						// first pass reads 0 rows and inserts the defaults; the second pass reads
						// that inserted row back (1 row) and the loop ends. An instance that
						// already has rows leaves after the first pass with no insert.
						while (dt.Rows.Count == 0)
						{
							cmd.CommandText = sqlSelect;
							// @Instance limits the select to this instance's rows.
							cmd.Parameters.Add(new SQLiteParameter("@Instance", instanceName));

							using (SQLiteDataReader reader = cmd.ExecuteReader())
							{
								// DataTable.Load pulls every row from the reader, and the reader's
								// using block closes it before the same command is reused for the
								// insert.
								dt.Load(reader);
							}
							if (dt.Rows.Count == 0)
							{
								cmd.CommandText = sqlInsert;
								// GetNextSystemIndex is evaluated here, when the defaults are
								// built, so the seeded row takes whatever index it returns at that
								// moment.
								cmd.Parameters.AddRange(DefaultSystemParameters().ToArray());
								cmd.ExecuteNonQuery();
							}
						}
					}
					// The commit comes before UpdateObservableCollection, which runs after the
					// connection is closed and works only on the rows already held in dt.
					tran.Commit();
				}
			}

			// get the data, if data found then asign to appropriate system index observable collections
			UpdateObservableCollection(dt);
		}

		/// <summary>
		/// Builds the named values for sqlInsert that describe one new system for this instance. It
		/// defaults to GB horse-racing WIN markets, back bets, odds 2 to 4, a fixed stake of 2 and
		/// favourite selection, among the rest. Each call asks GetNextSystemIndex for the index.
		/// </summary>
		public List<SQLiteParameter> DefaultSystemParameters()
		{
			List<SQLiteParameter> parameters = new List<SQLiteParameter>() { 
				new SQLiteParameter("@Instance", instanceName),
				new SQLiteParameter("@SystemIndex", GetNextSystemIndex()),
				new SQLiteParameter("@SystemNotes", ""),
				new SQLiteParameter("@SystemActive", true),
				new SQLiteParameter("@CountryCheckedItems", "GB"),
				new SQLiteParameter("@EventTypeCheckedItems", "Horse Racing"),
				new SQLiteParameter("@MarketTypeCheckedItems", "[Horse Racing] WIN"),
				new SQLiteParameter("@BetType", "Back"),
				new SQLiteParameter("@BetTimeOption", "OfficialOff / StartTime"),
				new SQLiteParameter("@BetTimeStart", 60.0),
				new SQLiteParameter("@BetTimeEnd", Convert.ToDouble(0)),
				new SQLiteParameter("@MinOdds", 2.0),
				new SQLiteParameter("@MaxOdds", 4.0),
				new SQLiteParameter("@MinPercentMoney", 1.0),
				new SQLiteParameter("@MaxPercentMoney", 100.0),
				new SQLiteParameter("@FixedPriceBetEnabled", false),
				new SQLiteParameter("@FixedPriceBet", 2.0),
				new SQLiteParameter("@MinRunners", 5),
				new SQLiteParameter("@MaxRunners", 20),
				new SQLiteParameter("@MaxBackLayPriceRatio", 100.0),
				new SQLiteParameter("@MaxStakeLiability", 100.0),
				new SQLiteParameter("@MinNumberofBets", Convert.ToInt32(0)),
				new SQLiteParameter("@MaxNumberOfBets", 2),
				new SQLiteParameter("@MinAmountMatched", 1000.0),
				new SQLiteParameter("@MaxBackBook", 500.0),
				new SQLiteParameter("@MinLayBook", 10.0),
				new SQLiteParameter("@MinPlaceWinners", 1),
				new SQLiteParameter("@MaxPlaceWinners", 5),
				new SQLiteParameter("@LossAmount", 100.0),
				new SQLiteParameter("@ProfitAmount", 100.0),
				new SQLiteParameter("@MaxLosers", 2),
				new SQLiteParameter("@MaxWinners", 500),
				new SQLiteParameter("@ConsecutiveLosers", 2),
				new SQLiteParameter("@ConsecutiveWinners", 500),
				new SQLiteParameter("@TrailingStop", false),
				new SQLiteParameter("@BankIncrease", Convert.ToDouble(0)),
				new SQLiteParameter("@BankPercIncrease", 100.0),
				new SQLiteParameter("@BetonBSP", false),
				new SQLiteParameter("@UnsettledBetsAllowed", Convert.ToInt32(0)),
				new SQLiteParameter("@UnsettledBetsAnySystem", Convert.ToInt32(-1)),
				new SQLiteParameter("@TickOffset", Convert.ToInt32(0)),
				new SQLiteParameter("@SkipReserves", false),
				new SQLiteParameter("@PriceBasis", "Back"),
				new SQLiteParameter("@KeepInplay", false),
				new SQLiteParameter("@IncludeCommission", true),
				new SQLiteParameter("@UseResultsProfitLoss", false),
				new SQLiteParameter("@VirtualWalletAmount", Convert.ToDouble(0)),
				new SQLiteParameter("@StakingPlanSelected", "FixedStake"),
				new SQLiteParameter("@PersistStaking", false),
				new SQLiteParameter("@OutputBetCalcs", true),
				new SQLiteParameter("@FixedStake", 2.0),
				new SQLiteParameter("@PercBankStake_PercBank", 2.0),
				new SQLiteParameter("@PercBankStake_AdjustUpwardOnly", false),
				new SQLiteParameter("@RecoveryStake_InitialStake", 2.0),
				new SQLiteParameter("@RecoveryStake_Recovery", Convert.ToDouble(0)),
				new SQLiteParameter("@RecoveryStake_Cycles", 3),
				new SQLiteParameter("@RecoveryStake_Action", "Reset"),
				new SQLiteParameter("@RecoveryStake2_InitialStake", 2.0),
				new SQLiteParameter("@RecoveryStake2_Recovery", Convert.ToDouble(0)),
				new SQLiteParameter("@RecoveryStake2_Cycles" ,3),
				new SQLiteParameter("@RecoveryStake2_Action", "Reset"),
				new SQLiteParameter("@RecoveryStake2_BetsPerCycle" ,3),
				new SQLiteParameter("@FixedLiabilityStake_Stake", 2.0),
				new SQLiteParameter("@FixedLiabilityStake_Recovery", Convert.ToDouble(0)),
				new SQLiteParameter("@FixedLiabilityStake_Cycles", 3),
				new SQLiteParameter("@FixedLiabilityStake_Action", "Reset"),
				new SQLiteParameter("@TargetLiabilityStake_Stake", 2.0),
				new SQLiteParameter("@PercBankLiabilityStake_PercStake", 2.0),
				new SQLiteParameter("@LossPotRecoveryStake_InitialStake", 2.0),
				new SQLiteParameter("@LossPotRecoveryStake_Recovery", Convert.ToDouble(0)),
				new SQLiteParameter("@LossPotRecoveryStake_Cycles", 3),
				new SQLiteParameter("@LossPotRecoveryStake_Action", "Stop"),
				new SQLiteParameter("@LossPotRecoveryStake_MaxLiability", 20.0),
				new SQLiteParameter("@FibonacciSequenceStake_InitialStake", 2.0),
				new SQLiteParameter("@FibonacciSequenceStake_Cycles", 3),
				new SQLiteParameter("@FibonacciSequenceStake_Action", "Reset"),
				new SQLiteParameter("@FibonacciSequenceStake_RevertAfterWin", false),
				new SQLiteParameter("@RensatixStakingPlan_Band1LowOdds", 1.01),
				new SQLiteParameter("@RensatixStakingPlan_Band1HighOdds", 3.59),
				new SQLiteParameter("@RensatixStakingPlan_Band1PercBank",1.0),
				new SQLiteParameter("@RensatixStakingPlan_Band2LowOdds", 3.6),
				new SQLiteParameter("@RensatixStakingPlan_Band2HighOdds", 7.49),
				new SQLiteParameter("@RensatixStakingPlan_Band2PercBank", .6),
				new SQLiteParameter("@RensatixStakingPlan_Band3LowOdds", 7.5),
				new SQLiteParameter("@RensatixStakingPlan_Band3HighOdds", 11.0),
				new SQLiteParameter("@RensatixStakingPlan_Band3PercBank", .4),
				new SQLiteParameter("@RensatixStakingPlan_Band4LowOdds", 11.01),
				new SQLiteParameter("@RensatixStakingPlan_Band4HighOdds", 15.0),
				new SQLiteParameter("@RensatixStakingPlan_Band4PercBank", .2),
				new SQLiteParameter("@Lay1to4StakingPlan_Stake", 2.0),
				new SQLiteParameter("@Lay88StakingPlan_Stake", 2.0),
				new SQLiteParameter("@Lay88StakingPlan_StakePerc", 20.0),
				new SQLiteParameter("@TargetProfitStakingPlan_InitialStake", 2.0),
				new SQLiteParameter("@TargetProfitStakingPlan_Recovery", Convert.ToDouble(0)),
				new SQLiteParameter("@TargetProfitStakingPlan_Cycles", 3),
				new SQLiteParameter("@TargetProfitStakingPlan_Action", "Reset"),
				new SQLiteParameter("@TargetProfitStakingPlan_BetsPerCycle", 1),
				new SQLiteParameter("@DAlembertStakingPlan_InitialStake", 2.0),
				new SQLiteParameter("@DAlembertStakingPlan_ResetLimit", 10.0),
				new SQLiteParameter("@ProfitPerRaceStakingPlan_InitialStake", 2.0),
				new SQLiteParameter("@RetirementStakingPlan_PercStake", 2.0),
				new SQLiteParameter("@RetirementStakingPlan_AvgOdds", 4.0),
				new SQLiteParameter("@RetirementStakingPlan_AdjustUpwardsOnly", false),
				new SQLiteParameter("@AccumulatorStake_InitialStake", 2.0),
				new SQLiteParameter("@AccumulatorStake_WinnerBets", 3),
				new SQLiteParameter("@AccumulatorStake_MinimumOdds", 5.0),
				new SQLiteParameter("@AccumulatorStake_AdjustLastWinnerBet", false),
				new SQLiteParameter("@AccumulatorStake_ProfitOnly", false),
				new SQLiteParameter("@CustomMultiplier_InitialStake", 2.0),
				new SQLiteParameter("@CustomMultiplierSequence", ""),
				new SQLiteParameter("@SelectionOption", "Favourite Selection"),
				new SQLiteParameter("@FSFavsCheckedItems", "1"),
				new SQLiteParameter("@FSExcFavsCheckedItems", ""),
				new SQLiteParameter("@oSOrderCheckedItems", "1"),
				new SQLiteParameter("@TrapStallSequence", ""),
				new SQLiteParameter("@FavouriteSequence", ""),
				new SQLiteParameter("@MultipleTrapStallCheckedItems", "1"),
				new SQLiteParameter("@WaitForTwoInRow", false),
				new SQLiteParameter("@FirstTrapWin", Convert.ToInt32(0)),
				new SQLiteParameter("@ExtraScenariosFilter", ""),
				new SQLiteParameter("@ExtraScenariosRecordsMin", 1.0),
				new SQLiteParameter("@ExtraScenariosRecordsMax", 2.0),
				new SQLiteParameter("@ExtraScenarios2Filter", ""),
				new SQLiteParameter("@ExtraScenarios2Name", ""),
				new SQLiteParameter("@CycleSimLive_Active", false),
				new SQLiteParameter("@CycleSimLive_Cycles", 1),
				new SQLiteParameter("@CycleSimLive_StartWith", "Simulator"),
				new SQLiteParameter("@CycleSimLive_ResetStakingOnCycleChange", true),
				new SQLiteParameter("@CycleSimLive_Sim_PL", -1.0),
				new SQLiteParameter("@CycleSimLive_Sim_Balance1", -1.0),
				new SQLiteParameter("@CycleSimLive_Sim_Balance2", -1.0),
				new SQLiteParameter("@CycleSimLive_Sim_Wins", -1),
				new SQLiteParameter("@CycleSimLive_Sim_Losses", -1),
				new SQLiteParameter("@CycleSimLive_Sim_WinsConsec", -1),
				new SQLiteParameter("@CycleSimLive_Sim_LossesConsec", -1),
				new SQLiteParameter("@CycleSimLive_Sim_BetNo", -1),
				new SQLiteParameter("@CycleSimLive_Sim_ToRecoverTotal", -1.0),
				new SQLiteParameter("@CycleSimLive_Sim_ToRecoverInCycle", -1.0),
				new SQLiteParameter("@CycleSimLive_Liv_PL", -1.0),
				new SQLiteParameter("@CycleSimLive_Liv_Balance1", -1.0),
				new SQLiteParameter("@CycleSimLive_Liv_Balance2", -1.0),
				new SQLiteParameter("@CycleSimLive_Liv_Wins", -1),
				new SQLiteParameter("@CycleSimLive_Liv_Losses", -1),
				new SQLiteParameter("@CycleSimLive_Liv_WinsConsec", -1),
				new SQLiteParameter("@CycleSimLive_Liv_LossesConsec", -1),
				new SQLiteParameter("@CycleSimLive_Liv_BetNo", -1),
				new SQLiteParameter("@CycleSimLive_Liv_ToRecoverTotal", -1.0),
				new SQLiteParameter("@CycleSimLive_Liv_ToRecoverInCycle", -1.0),
				new SQLiteParameter("@Fibonacci15StepStake_InitialStake", 2.0),
				new SQLiteParameter("@Fibonacci15StepStake_Cycles", 3),
				new SQLiteParameter("@Fibonacci15StepStake_Action", "Reset"),
				new SQLiteParameter("@Fibonacci15StepStake_RevertAfterWin", false),
				new SQLiteParameter("@KellyStake_StartingBalance", 100.0),
				new SQLiteParameter("@KellyStake_Divisor", 1.0),
				new SQLiteParameter("@KellyStake_WinProbability", 20.0),
				new SQLiteParameter("@KellyLayStake_StartingBalance", 100.0),
				new SQLiteParameter("@KellyLayStake_Divisor", 1.0),
				new SQLiteParameter("@KellyLayStake_WinProbability", 20.0),
				new SQLiteParameter("@KellyLayStake_StakeOrLiability", "Stake"),
				new SQLiteParameter("@ConsecutiveWins_InitialStake", "2"),
				new SQLiteParameter("@ConsecutiveWinsSequence", ""),
				new SQLiteParameter("@ConsecutiveWins_CycleTarget", "1"),
				new SQLiteParameter("@ConsecutiveWins_StayAtMax", false),
				new SQLiteParameter("@MaxBookOfSelections", 500.0),
				new SQLiteParameter("@LayPercentUpDown_StartingBalance", 100.0),
				new SQLiteParameter("@LayPercentUpDown_StakePercent", 1.0),
				new SQLiteParameter("@LayPercentUpDown_IfBetWins", -20.0),
				new SQLiteParameter("@LayPercentUpDown_IfBetLoses", 100.0),
				new SQLiteParameter("@OnePoint_StakePercentage", 1.0),
				new SQLiteParameter("@OnePoint_UseFixedPercentage", true),
				new SQLiteParameter("@ProConservative_Target", 1.0),
				new SQLiteParameter("@ProConservative_Divisor", 3.0),
				new SQLiteParameter("@ProConservative_TLMultiplier", 7),
				new SQLiteParameter("@ProConservative_TLDivideBy4", 13),
				new SQLiteParameter("@ProConservative_MaxSeriesProfit", 1000.0),
				new SQLiteParameter("@ProConservative_MinStake", 2.0),
				new SQLiteParameter("@ProConservative_MaxStake", 100.0)
			};
			// A new list is built on each call, so adding it to one command's parameters does not
			// affect later calls.
			return parameters;
		}
	}
}
