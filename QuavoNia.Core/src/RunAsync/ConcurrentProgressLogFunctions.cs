/*
 * Collects timestamped progress lines from any thread into one shared in-memory queue, which a
 * consumer drains with FlushLog or GetLogEntry. The info, debug and error variants also forward to
 * LoggingFunctions. Errors become a framed block, with the stack trace added only when a debugger
 * is attached.
 */
using System;
using System.Collections.Concurrent;
using QuavoNia.Core.Logging;

namespace QuavoNia.Core.RunAsync
{
	public static class ConcurrentProgressLogFunctions
	{
		/// <summary>
		/// Backed by a queue, so entries come back in the order they were added.
		/// </summary>
		private static readonly BlockingCollection<string> Log = new BlockingCollection<string>();
		
		public static void LogConcurrentProgress(this string message)
		{
			Log.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}: {message}");
		}

		public static void InfoLogConcurrentProgress(this string message)
		{
			LoggingFunctions.LogInfo(message);
			Log.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}: {message}");
		}

		public static void DebugLogConcurrentProgress(this string message)
		{
			LoggingFunctions.LogDebug(message);
			Log.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}: {message}");
		}

		public static void ErrorLogConcurrentProgress(this Exception ex)
		{

			LoggingFunctions.LogException(ex);
			Log.Add("");
			Log.Add("=============");
			Log.Add("*** Error ***");
			Log.Add("=============");
			Log.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}: {ex.GetExceptionMessages()}");
			Log.Add("=============");

			if (System.Diagnostics.Debugger.IsAttached)
			{
				Log.Add("=============");
				Log.Add(ex.StackTrace);
				Log.Add("=============");
			}

			Log.Add("");
		}

		public static void FlushLog(Action<string> processLogEntry)
		{
			// Stops as soon as the queue looks empty, so entries other threads add afterwards wait
			// for the next flush.
			while (HasLogEntries())
				processLogEntry(GetLogEntry());
		}

		public static bool HasLogEntries() => Log.Count > 0;

		/// <summary>
		/// Gives an empty string if another consumer took the last entry first.
		/// </summary>
		public static string GetLogEntry() => Log.TryTake(out var value) ? value : string.Empty;
	}
}
