/*
 * Finds performance-counter instance names for processes and formats byte counts for display. The
 * two-argument GetInstanceName builds the candidate names Windows gives same-named processes
 * (name, name#1, name#2 …) and reads each one's "ID Process" counter until it finds the wanted id.
 * The no-argument overload builds a name from the entry assembly and the current process id.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;


namespace BetBot.Utils
{
	public class CountersProblem : Exception { }

	public class ProcessPerformanceCounter
	{
		public static string GetInstanceName(string processname, int processId)
		{
			string instanceName = processname;
			bool boolOk = false;
			if (!string.IsNullOrEmpty(instanceName))
			{
				// With no running process of that name, or a null or empty name, the loop is
				// skipped and the method returns an empty string.
				Process[] arrayProc = Process.GetProcessesByName(instanceName);
				if (arrayProc.Length > 0)
				{
					int n = 0;
					foreach (Process process in arrayProc)
					{
						instanceName = FormatInstanceName(process.ProcessName, n);
						try
						{
							if (PerformanceCounterCategory.CounterExists("ID Process", "Process"))
							{
								PerformanceCounter pcCheck = new PerformanceCounter("Process", "ID Process", instanceName);
								if (processId == pcCheck.RawValue)
								{
									boolOk = true;
									break;
								}
							}
						}
						catch
						{
							// Any failure while reading counters, such as a missing category or
							// instance, becomes CountersProblem for the caller.
							throw new CountersProblem();
						}
						n++;
					}
				}
			}
			if (boolOk == false) instanceName = string.Empty;
			return instanceName;
		}
		#region FormatInstanceName
		/// <summary>
		/// Index 0 gives the bare name and index 3 gives "name#3", following the counter instance
		/// naming.
		/// </summary>
		private static string FormatInstanceName(string processName, int count)
		{
			string normalizedName = string.Empty;
			if (count == 0)
			{
				normalizedName = processName;
			}
			else
			{
				normalizedName = string.Format("{0}#{1}", processName, count.ToString());
			}

			return normalizedName;
		}
		#endregion
		public static string GetInstanceName()
		{
			string procname = GetAssemblyName();

			if (procname == null || procname.Length == 0)
			{
				procname = AppDomain.CurrentDomain.FriendlyName;
			}

			System.Text.StringBuilder instanceName = new System.Text.StringBuilder(procname);
			// '#' is the separator the counter naming uses (see FormatInstanceName), so it and the
			// slashes become '_', and parentheses become square brackets. For example, "My(App)"
			// with pid 42 gives "My[App][42]".
			for (int i = 0; i < instanceName.Length; i++)
			{
				switch (instanceName[i])
				{
					case '#':
					case '/':
					case '\\':
						instanceName[i] = '_';
						break;

					case '(':
						instanceName[i] = '[';
						break;

					case ')':
						instanceName[i] = ']';
						break;
				}
			}

			int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
			return string.Format(CultureInfo.CurrentCulture, "{0}[{1}]", instanceName.ToString(), pid);
		}

		/// <summary>
		/// Returns null when there is no managed entry assembly, and the caller then falls back to
		/// the AppDomain's friendly name.
		/// </summary>
		private static string GetAssemblyName()
		{
			string name = null;
			Assembly asm = Assembly.GetEntryAssembly();
			if (asm != null)
			{
				AssemblyName an = asm.GetName();
				if (an != null)
				{
					name = an.Name;
				}
			}

			return name;
		}

		public static string FormatBytes(long bytes)
		{
			string[] Suffix = { "GB", "MB", "KB", "Bytes" };
			// The divisor starts at 1024^3 for GB and shrinks by 1024 per suffix. For example,
			// 5,000,000 is not above 1,073,741,824 but is above 1,048,576, so the result is "4.77
			// MB".
			long size = (long)Math.Pow(1024, Suffix.Length - 1);

			foreach (string suffix in Suffix)
			{
				// The strict comparison sends exact boundaries down a unit, so 1024 gives "1024
				// Bytes" rather than "1 KB".
				if (bytes > size)
				{
					return string.Format("{0:##.##} {1}", decimal.Divide(bytes, size), suffix);
				}

				size /= 1024;
			}

			return "0 Bytes";
		}
	}
}
