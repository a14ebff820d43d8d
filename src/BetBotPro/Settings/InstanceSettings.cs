/*
 * Stores named instances and their enabled flags in the tblInstances table of the SQLite file
 * Settings.db under AppDataPath\db. Every database method follows the same steps: create the db
 * folder if absent, open a fresh connection, start a transaction, run sqlCreateTable so the table
 * exists, run its own statement on the same command object, then commit. No connection or state is
 * kept between calls. The Exchange constructor and GetInstances also insert a default "Main" row
 * when the table is empty, so after either one runs the table holds at least one row. Instance
 * carries one row out to callers.
 */
using BetBotPro.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
namespace BetBotPro.Settings
{
	public class InstanceSettings
	{
		/// <summary>
		/// Instance is the primary key, so inserting a name that already exists, or renaming to
		/// one, fails with a constraint error, and the surrounding transaction is never committed.
		/// IsEnabled holds the boolean as an integer, 1 for true and 0 for false.
		/// </summary>
		public string sqlCreateTable = "CREATE TABLE IF NOT EXISTS tblInstances (\r\n                                Instance STRING NOT NULL PRIMARY KEY UNIQUE,\r\n                                IsEnabled INTEGER NOT NULL\r\n                                )";
		/// <summary>
		/// Selects both columns of every row with no ORDER BY, so rows arrive in whatever order
		/// SQLite returns them.
		/// </summary>
		private string sqlSelect = "SELECT * FROM tblInstances";
		private string sqlDelete = "DELETE FROM tblInstances WHERE Instance = @Instance";
		private string sqlResetAutoIncrement = "DELETE FROM sqlite_sequence WHERE NAME = 'tblInstances'";
		public string sqlInsert = "INSERT INTO tblInstances (\r\n                            Instance,\r\n                            IsEnabled\r\n                           ) VALUES (\r\n                            @Instance,\r\n                            @IsEnabled\r\n                            )";
		private string sqlUpdateAll = "UPDATE tblInstances SET IsEnabled = @IsEnabled";
		private string sqlUpdateSingle = "UPDATE tblInstances SET IsEnabled = @IsEnabled WHERE Instance = @Instance";
		/// <summary>
		/// Renames the instance in tblInstances and rewrites the Instance column of five other
		/// settings tables, so settings keyed by the old name follow it. All six statements run as
		/// one command inside one transaction, so they commit together or not at all.
		/// </summary>
		private string sqlRenameInstance = "UPDATE tblInstances SET Instance = @newInstance WHERE Instance = @oldInstance;\r\n                                            UPDATE tblAppSettings SET Instance = @newInstance WHERE Instance = @oldInstance;\r\n                                            UPDATE tblLayout SET Instance = @newInstance WHERE Instance = @oldInstance;\r\n                                            UPDATE tblMarketSettings SET Instance = @newInstance WHERE Instance = @oldInstance;\r\n                                            UPDATE tblStakingProgress SET Instance = @newInstance WHERE Instance = @oldInstance;\r\n                                            UPDATE tblSystemSettings SET Instance = @newInstance WHERE Instance = @oldInstance;\r\n                                           ";
		/// <summary>
		/// Builds the object without touching the database; each method opens its own connection,
		/// so this form is enough to call them.
		/// </summary>
		public InstanceSettings()
		{
		}
		/// <summary>
		/// Makes sure the db folder, the database file and tblInstances exist, and inserts the
		/// default row when the table is empty.
		/// </summary>
		public InstanceSettings(Exchange ex)
		{
			// Path.Combine keeps the trailing separator, so appending "Settings.db" below gives
			// AppDataPath\db\Settings.db; SQLite creates the file on the first Open if it is
			// absent.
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
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						// Repeats until the select returns rows. On an empty table the first pass
						// inserts the default row and the second pass reads it back, so the loop
						// ends with one row loaded. On a populated table it ends after one pass.
						while (dataTable.Rows.Count == 0)
						{
							sQLiteCommand.CommandText = sqlSelect;
							using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
							{
								dataTable.Load(sQLiteDataReader);
							}
							if (dataTable.Rows.Count == 0)
							{
								sQLiteCommand.CommandText = sqlInsert;
								// Binds @Instance = "Main" and @IsEnabled = true from
								// DefaultSystemParameters.
								sQLiteCommand.Parameters.AddRange(DefaultSystemParameters().ToArray());
								sQLiteCommand.ExecuteNonQuery();
							}
						}
					}
					// Commit makes the create and any seed insert durable; if a statement throws
					// first, disposing the uncommitted transaction discards them.
					sQLiteTransaction.Commit();
				}
			}
		}
		/// <summary>
		/// Values for the seed row: instance "Main", enabled. Each call builds a new list, so the
		/// SQLiteParameter objects are not shared between commands.
		/// </summary>
		public List<SQLiteParameter> DefaultSystemParameters()
		{
			return new List<SQLiteParameter>
			{
				new SQLiteParameter("@Instance", "Main"),
				new SQLiteParameter("@IsEnabled", true)
			};
		}
		/// <summary>
		/// Sets IsEnabled to true on every row, since the update has no WHERE clause. On an empty
		/// table it changes nothing and inserts no default row.
		/// </summary>
		public void ResetAllInstances()
		{
			string text = Path.Combine(BetBotProVersion.AppDataPath, "db\\");
			string cnnSettingsDB = "Settings.db";
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection("Data Source=" + text + cnnSettingsDB + ";Version=3;"))
			{
				sQLiteConnection.Open();
				using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sqlCreateTable, sQLiteConnection))
					{
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.CommandText = sqlUpdateAll;
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@IsEnabled", true));
						sQLiteCommand.ExecuteNonQuery();
					}
					sQLiteTransaction.Commit();
				}
			}
		}
		/// <summary>
		/// Sets the enabled flag of the row named instanceName; a name with no matching row updates
		/// nothing and raises no error.
		/// </summary>
		public void UpdateInstance(string instanceName, bool isEnabled)
		{
			string text = Path.Combine(BetBotProVersion.AppDataPath, "db\\");
			string cnnSettingsDB = "Settings.db";
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection("Data Source=" + text + cnnSettingsDB + ";Version=3;"))
			{
				sQLiteConnection.Open();
				using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sqlCreateTable, sQLiteConnection))
					{
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.CommandText = sqlUpdateSingle;
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@IsEnabled", isEnabled));
						sQLiteCommand.ExecuteNonQuery();
					}
					sQLiteTransaction.Commit();
				}
			}
		}
		/// <summary>
		/// Returns every stored instance, first inserting the "Main" row when the table is empty,
		/// so a fresh database yields a one-item list: Main, enabled.
		/// </summary>
		public List<Instance> GetInstances()
		{
			List<Instance> list = new List<Instance>();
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
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						while (dataTable.Rows.Count == 0)
						{
							sQLiteCommand.CommandText = sqlSelect;
							using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
							{
								dataTable.Load(sQLiteDataReader);
							}
							if (dataTable.Rows.Count == 0)
							{
								sQLiteCommand.CommandText = sqlInsert;
								sQLiteCommand.Parameters.AddRange(DefaultSystemParameters().ToArray());
								sQLiteCommand.ExecuteNonQuery();
							}
						}
					}
					sQLiteTransaction.Commit();
				}
			}
			// Rows are mapped from the DataTable copy after the connection has closed. IsEnabled
			// comes back as an integer, and Convert.ToBoolean turns 0 into false and any other
			// value into true; a stored 1 becomes true.
			foreach (DataRow row in dataTable.Rows)
			{
				Instance item = new Instance
				{
					InstanceName = row["Instance"].ToString(),
					IsEnabled = Convert.ToBoolean(row["IsEnabled"])
				};
				list.Add(item);
			}
			return list;
		}
		/// <summary>
		/// Removes the row named instanceName, with no error if none matches, then runs
		/// sqlResetAutoIncrement in the same transaction. Only tblInstances is changed here; rows
		/// under that name in the other settings tables remain.
		/// </summary>
		public void DeleteInstance(string instanceName)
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
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandText = sqlDelete;
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandText = sqlResetAutoIncrement;
						sQLiteCommand.ExecuteNonQuery();
					}
					sQLiteTransaction.Commit();
				}
			}
		}
		/// <summary>
		/// Renames an instance in tblInstances and the five dependent tables through
		/// sqlRenameInstance. Only tblInstances is created here, so the other five tables must
		/// already exist in Settings.db; otherwise the statement throws and nothing is committed.
		/// </summary>
		public void RenameInstance(string oldInstanceName, string newInstanceName)
		{
			string text = Path.Combine(BetBotProVersion.AppDataPath, "db\\");
			string cnnSettingsDB = "Settings.db";
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection("Data Source=" + text + cnnSettingsDB + ";Version=3;"))
			{
				sQLiteConnection.Open();
				using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sqlCreateTable, sQLiteConnection))
					{
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.CommandText = sqlRenameInstance;
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@oldInstance", oldInstanceName));
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@newInstance", newInstanceName));
						sQLiteCommand.ExecuteNonQuery();
					}
					sQLiteTransaction.Commit();
				}
			}
		}
		/// <summary>
		/// Inserts a new row that is enabled. Because Instance is the primary key, an existing name
		/// makes ExecuteNonQuery throw and leaves the transaction uncommitted.
		/// </summary>
		public void AddInstance(string instanceName)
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
						sQLiteCommand.CommandType = CommandType.Text;
						sQLiteCommand.ExecuteNonQuery();
						sQLiteCommand.CommandText = sqlInsert;
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@Instance", instanceName));
						sQLiteCommand.Parameters.Add(new SQLiteParameter("@IsEnabled", true));
						sQLiteCommand.ExecuteNonQuery();
					}
					sQLiteTransaction.Commit();
				}
			}
		}
	}
	/// <summary>
	/// One tblInstances row as returned by GetInstances: the name and whether it is enabled.
	/// </summary>
	public class Instance
	{
		public string InstanceName { get; set; }
		public bool IsEnabled { get; set; }
	}
}
