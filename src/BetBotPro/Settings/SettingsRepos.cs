/*
 * Holds bindable items for settings screens and a small store for one saved formula. The five
 * *DataItem classes pair a name or number with an IsChecked flag and raise a change notification
 * through NotifyPropertyBase only when a setter receives a different value. Runners and
 * ExtraScenariosSourceItems carry many per-row fields and raise a notification on every set, even
 * when the value is unchanged. GlobalSettings keeps a single formula string in tblGlobalSettings
 * of AppDataPath\db\Settings.db, replacing it on save and reading the first row on load.
 */
using BetBotPro.Helpers;
using BetBotPro.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
namespace BetBotPro.Settings
{
	/// <summary>
	/// A country code with its checked state. String != compares contents, so the setter notifies
	/// only when the text really differs.
	/// </summary>
	public class CountryCodeMarketsDataItem : NotifyPropertyBase
	{
		private string countryCodeName;
		private bool isChecked;
		public string CountryCodeName
		{
			get
			{
				return countryCodeName;
			}
			set
			{
				// Assigning the current value again leaves the field untouched and raises no
				// event.
				if (countryCodeName != value)
				{
					countryCodeName = value;
					// The property is named through a lambda passed to PropertyOf<...>.Resolve
					// rather than as a string literal.
					OnPropertyChanged(PropertyOf<CountryCodeMarketsDataItem>.Resolve((CountryCodeMarketsDataItem x) => x.CountryCodeName));
				}
			}
		}
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					OnPropertyChanged(PropertyOf<CountryCodeMarketsDataItem>.Resolve((CountryCodeMarketsDataItem x) => x.IsChecked));
				}
			}
		}
		/// <summary>
		/// Assigns the backing fields directly and bypasses the setters, so no PropertyChanged
		/// fires during construction.
		/// </summary>
		public CountryCodeMarketsDataItem(string countryCodeName, bool ischecked)
		{
			this.countryCodeName = countryCodeName;
			isChecked = ischecked;
		}
	}
	/// <summary>
	/// Same checked-item shape as CountryCodeMarketsDataItem, keyed by a country name; it notifies
	/// only on a real change.
	/// </summary>
	public class CountryDataItem : NotifyPropertyBase
	{
		private string country;
		private bool isChecked;
		public string Country
		{
			get
			{
				return country;
			}
			set
			{
				if (country != value)
				{
					country = value;
					OnPropertyChanged(PropertyOf<CountryDataItem>.Resolve((CountryDataItem x) => x.Country));
				}
			}
		}
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					OnPropertyChanged(PropertyOf<CountryDataItem>.Resolve((CountryDataItem x) => x.IsChecked));
				}
			}
		}
		public CountryDataItem(string country, bool ischecked)
		{
			this.country = country;
			// Like the other items, construction sets state without raising any notification.
			isChecked = ischecked;
		}
	}
	/// <summary>
	/// Plain holder with no change notification: a flag for whether to store the username, and the
	/// username text. The class does not transform the value itself.
	/// </summary>
	public class EncrytpedUsername
	{
		public bool StoreEncrytpedUsername
		{
			get;
			set;
		}
		public string UsernameEncrytped
		{
			get;
			set;
		}
	}
	/// <summary>
	/// Checked item for an event name; the public EventName property is backed by the field
	/// eventNameName.
	/// </summary>
	public class EventNameMarketsDataItem : NotifyPropertyBase
	{
		private string eventNameName;
		private bool isChecked;
		public string EventName
		{
			get
			{
				return eventNameName;
			}
			set
			{
				if (eventNameName != value)
				{
					eventNameName = value;
					OnPropertyChanged(PropertyOf<EventNameMarketsDataItem>.Resolve((EventNameMarketsDataItem x) => x.EventName));
				}
			}
		}
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					OnPropertyChanged(PropertyOf<EventNameMarketsDataItem>.Resolve((EventNameMarketsDataItem x) => x.IsChecked));
				}
			}
		}
		public EventNameMarketsDataItem(string eventNameName, bool ischecked)
		{
			this.eventNameName = eventNameName;
			isChecked = ischecked;
		}
	}
	/// <summary>
	/// Checked item for an event type name, following the same rule of notifying only on a real
	/// change.
	/// </summary>
	public class EventTypeMarketsDataItem : NotifyPropertyBase
	{
		private string eventTypeName;
		private bool isChecked;
		public string EventTypeName
		{
			get
			{
				return eventTypeName;
			}
			set
			{
				if (eventTypeName != value)
				{
					eventTypeName = value;
					OnPropertyChanged(PropertyOf<EventTypeMarketsDataItem>.Resolve((EventTypeMarketsDataItem x) => x.EventTypeName));
				}
			}
		}
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					OnPropertyChanged(PropertyOf<EventTypeMarketsDataItem>.Resolve((EventTypeMarketsDataItem x) => x.IsChecked));
				}
			}
		}
		public EventTypeMarketsDataItem(string eventTypeName, bool ischecked)
		{
			this.eventTypeName = eventTypeName;
			isChecked = ischecked;
		}
	}
	/// <summary>
	/// Checked item keyed by an integer ExcFav instead of a string; int equality decides whether
	/// the setter notifies.
	/// </summary>
	public class ExcludeFavouritesDataItem : NotifyPropertyBase
	{
		private int excfav;
		private bool isChecked;
		public int ExcFav
		{
			get
			{
				return excfav;
			}
			set
			{
				if (excfav != value)
				{
					excfav = value;
					OnPropertyChanged(PropertyOf<ExcludeFavouritesDataItem>.Resolve((ExcludeFavouritesDataItem x) => x.ExcFav));
				}
			}
		}
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					OnPropertyChanged(PropertyOf<ExcludeFavouritesDataItem>.Resolve((ExcludeFavouritesDataItem x) => x.IsChecked));
				}
			}
		}
		public ExcludeFavouritesDataItem(int excfav, bool ischecked)
		{
			this.excfav = excfav;
			isChecked = ischecked;
		}
	}
	/// <summary>
	/// Persists one formula string in tblGlobalSettings inside Settings.db. Each call opens its own
	/// connection and transaction, and the table is created on demand.
	/// </summary>
	public class GlobalSettings
	{
		/// <summary>
		/// A single nullable column. The table has no declared key, so rows are told apart only by
		/// SQLite's implicit ROWID.
		/// </summary>
		public string sqlCreateTable = "CREATE TABLE IF NOT EXISTS tblGlobalSettings (\r\n                        ExtraScenarios2SavedFormula STRING NULL)";
		public string sqlInsert = "INSERT INTO tblGlobalSettings (\r\n                            ExtraScenarios2SavedFormula\r\n                            ) VALUES (\r\n                            @ExtraScenarios2SavedFormula\r\n                            )";
		/// <summary>
		/// Parameter set for an empty formula, in the same shape that SaveExtraScenarios2Formula
		/// binds.
		/// </summary>
		public List<SQLiteParameter> DefaultSystemParameters()
		{
			return new List<SQLiteParameter>
			{
				new SQLiteParameter("@ExtraScenarios2SavedFormula", "")
			};
		}
		/// <summary>
		/// Replaces the stored formula by deleting every row and then inserting one, inside one
		/// transaction, so after commit the table holds just this formula. If the insert throws,
		/// the delete is discarded with the uncommitted transaction.
		/// </summary>
		public void SaveExtraScenarios2Formula(string formula)
		{
			string text = Path.Combine(BetBotProVersion.AppDataPath, "db\\");
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string cnnSettingsDB = "Settings.db";
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection("Data Source=" + text + cnnSettingsDB + ";Version=3;"))
			{
				sQLiteConnection.Open();
				using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sqlCreateTable, sQLiteConnection))
					{
						sQLiteCommand.CommandText = sqlCreateTable;
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						// Clearing the table before the insert keeps saves from piling up rows;
						// Load reads only the first row.
						sQLiteCommand.CommandText = "delete from tblGlobalSettings";
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandText = sqlInsert;
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@ExtraScenarios2SavedFormula", formula));
						sQLiteCommand.ExecuteNonQuery();
					}
					sQLiteTransaction.Commit();
				}
			}
		}
		/// <summary>
		/// Returns the formula from the lowest-ROWID row, or an empty string when the table has no
		/// rows.
		/// </summary>
		public string LoadExtraScenarios2Formula()
		{
			string text = Path.Combine(BetBotProVersion.AppDataPath, "db\\");
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			DataTable dataTable = new DataTable();
			string cnnSettingsDB = "Settings.db";
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection("Data Source=" + text + cnnSettingsDB + ";Version=3;"))
			{
				sQLiteConnection.Open();
				using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sqlCreateTable, sQLiteConnection))
					{
						sQLiteCommand.CommandText = sqlCreateTable;
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						// ORDER BY ROWID with LIMIT 1 picks the earliest row, so the result stays
						// deterministic even if several rows exist.
						sQLiteCommand.CommandText = "SELECT ExtraScenarios2SavedFormula FROM tblGlobalSettings ORDER BY ROWID ASC LIMIT 1";
						using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
						{
							dataTable.Load(sQLiteDataReader);
						}
					}
					sQLiteTransaction.Commit();
				}
			}
			// Starts empty, so an empty table returns "" rather than null.
			string result = "";
			if (dataTable.Rows.Count > 0)
			{
				// A NULL column arrives as DBNull, whose ToString is empty, so a stored NULL also
				// yields an empty string.
				result = dataTable.Rows[0]["ExtraScenarios2SavedFormula"].ToString();
			}
			return result;
		}
	}
	/// <summary>
	/// Bindable row of runner data. Unlike the checked items, each setter notifies unconditionally,
	/// so assigning an unchanged value still raises PropertyChanged.
	/// </summary>
	public class Runners : NotifyPropertyBase
	{
		private int index;
		private string formulaResult;
		private bool selection;
		private string marketName;
		private string marketType;
		private string eventName;
		private string startTime;
		private string runnerName;
		private int rank;
		/// <summary>
		/// These double? fields use null for an absent figure, so "no value" stays distinct from 0.
		/// </summary>
		private double? clothNumber;
		private double? stallDraw;
		private double? sortPriority;
		private double? backPrice;
		private double? backSize;
		private double? layPrice;
		private double? laySize;
		private double? lastPriceTraded;
		private double? bsp;
		private double? money;
		private double? totalMatched;
		private double? percentageMoney;
		/// <summary>
		/// SelectionId is a long; Index and Rank are plain ints that default to 0.
		/// </summary>
		private long selectionId;
		private string venue;
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				// No equality check here: the field is written and listeners are told on every
				// assignment.
				index = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.Index));
			}
		}
		public string FormulaResult
		{
			get
			{
				return formulaResult;
			}
			set
			{
				formulaResult = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.FormulaResult));
			}
		}
		/// <summary>
		/// Selection is a plain bool, false until set.
		/// </summary>
		public bool Selection
		{
			get
			{
				return selection;
			}
			set
			{
				selection = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.Selection));
			}
		}
		public string MarketName
		{
			get
			{
				return marketName;
			}
			set
			{
				marketName = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.MarketName));
			}
		}
		public string MarketType
		{
			get
			{
				return marketType;
			}
			set
			{
				marketType = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.MarketType));
			}
		}
		public string EventName
		{
			get
			{
				return eventName;
			}
			set
			{
				eventName = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.EventName));
			}
		}
		public string StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				startTime = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.StartTime));
			}
		}
		public string RunnerName
		{
			get
			{
				return runnerName;
			}
			set
			{
				runnerName = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.RunnerName));
			}
		}
		public int Rank
		{
			get
			{
				return rank;
			}
			set
			{
				rank = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.Rank));
			}
		}
		/// <summary>
		/// Nullable like the other numeric fields below, so callers must handle null before
		/// arithmetic or formatting.
		/// </summary>
		public double? ClothNumber
		{
			get
			{
				return clothNumber;
			}
			set
			{
				clothNumber = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.ClothNumber));
			}
		}
		public double? StallDraw
		{
			get
			{
				return stallDraw;
			}
			set
			{
				stallDraw = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.StallDraw));
			}
		}
		public double? SortPriority
		{
			get
			{
				return sortPriority;
			}
			set
			{
				sortPriority = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.SortPriority));
			}
		}
		public double? BackPrice
		{
			get
			{
				return backPrice;
			}
			set
			{
				backPrice = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.BackPrice));
			}
		}
		public double? BackSize
		{
			get
			{
				return backSize;
			}
			set
			{
				backSize = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.BackSize));
			}
		}
		public double? LayPrice
		{
			get
			{
				return layPrice;
			}
			set
			{
				layPrice = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.LayPrice));
			}
		}
		public double? LaySize
		{
			get
			{
				return laySize;
			}
			set
			{
				laySize = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.LaySize));
			}
		}
		public double? LastPriceTraded
		{
			get
			{
				return lastPriceTraded;
			}
			set
			{
				lastPriceTraded = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.LastPriceTraded));
			}
		}
		public double? BSP
		{
			get
			{
				return bsp;
			}
			set
			{
				bsp = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.BSP));
			}
		}
		public double? Money
		{
			get
			{
				return money;
			}
			set
			{
				money = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.Money));
			}
		}
		public double? TotalMatched
		{
			get
			{
				return totalMatched;
			}
			set
			{
				totalMatched = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.TotalMatched));
			}
		}
		public double? PercentageMoney
		{
			get
			{
				return percentageMoney;
			}
			set
			{
				percentageMoney = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.PercentageMoney));
			}
		}
		/// <summary>
		/// Stored as a long, so ids larger than int range fit without overflow.
		/// </summary>
		public long SelectionId
		{
			get
			{
				return selectionId;
			}
			set
			{
				selectionId = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.SelectionId));
			}
		}
		/// <summary>
		/// Last field; like every Runners setter, it notifies on each set.
		/// </summary>
		public string Venue
		{
			get
			{
				return venue;
			}
			set
			{
				venue = value;
				OnPropertyChanged(PropertyOf<Runners>.Resolve((Runners x) => x.Venue));
			}
		}
	}
	/// <summary>
	/// Non-nullable counterpart of part of Runners: Rank, prices, BSP, matched totals and
	/// SelectionId. Unset doubles read 0 rather than null, and every set notifies.
	/// </summary>
	public class ExtraScenariosSourceItems : NotifyPropertyBase
	{
		private int rank;
		/// <summary>
		/// Plain double fields, so 0 cannot be told apart from a missing value, unlike the nullable
		/// fields in Runners.
		/// </summary>
		private double backPrice;
		private double layPrice;
		private double lastPriceTraded;
		private double bSP;
		private double totalMatched;
		private double percentageMoney;
		private long selectionId;
		public int Rank
		{
			get
			{
				return rank;
			}
			set
			{
				// Writes and notifies unconditionally, the same pattern as Runners.
				rank = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.Rank));
			}
		}
		public double BackPrice
		{
			get
			{
				return backPrice;
			}
			set
			{
				backPrice = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.BackPrice));
			}
		}
		public double LayPrice
		{
			get
			{
				return layPrice;
			}
			set
			{
				layPrice = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.LayPrice));
			}
		}
		public double LastPriceTraded
		{
			get
			{
				return lastPriceTraded;
			}
			set
			{
				lastPriceTraded = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.LastPriceTraded));
			}
		}
		public double BSP
		{
			get
			{
				return bSP;
			}
			set
			{
				bSP = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.BSP));
			}
		}
		public double TotalMatched
		{
			get
			{
				return totalMatched;
			}
			set
			{
				totalMatched = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.TotalMatched));
			}
		}
		public double PercentageMoney
		{
			get
			{
				return percentageMoney;
			}
			set
			{
				percentageMoney = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.PercentageMoney));
			}
		}
		/// <summary>
		/// A long like Runners.SelectionId, so values copy across without conversion.
		/// </summary>
		public long SelectionId
		{
			get
			{
				return selectionId;
			}
			set
			{
				// Each assignment raises PropertyChanged for SelectionId, even when the id is
				// unchanged.
				selectionId = value;
				OnPropertyChanged(PropertyOf<ExtraScenariosSourceItems>.Resolve((ExtraScenariosSourceItems x) => x.SelectionId));
			}
		}
	}
}
