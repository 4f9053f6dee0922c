using System.Diagnostics;

namespace AlraVio
{
	/// <summary>
	/// static class providing Windows application eventlog logging access.
	/// </summary>
	internal static class MyEventLog
	{
		private static EventLog AlraVioEventLog;

		static MyEventLog()
		{
			// Entries go to the Windows Application log under the AlraVio source. If that source
			// is not yet registered, writing may need administrator rights to create it.
			AlraVioEventLog = new EventLog();
			AlraVioEventLog.Log = "Application";
			AlraVioEventLog.Source = "AlraVio";
		}

		/// <summary>
		/// Writes message, <paramref name="msg"/>, to the eventLog of the system.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void WriteToEventLog(string msg)
		{
			AlraVioEventLog.WriteEntry(msg);
		}
	}
}
