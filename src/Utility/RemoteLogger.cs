/*
 * After Enable, formats each Unity log message from any thread into a concurrent queue, and a
 * thread-pool timer every 10 seconds uploads the queue as logs.log through PlayFab when it has
 * grown since the last upload. Disable unhooks the callback and stops the timer.
 */
using System;
using System.Timers;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections.Concurrent;
using UnityEngine;
using Timer = System.Threading.Timer;

namespace ElteVan.Mimicry.Utility
{
	public static class RemoteLogger
	{
		private static readonly ConcurrentQueue<string> queue = new();

		/// <summary>
		/// Due time and period -1 create the timer stopped until Enable.
		/// </summary>
		private static readonly System.Threading.Timer timer = new(OnTimerElapsed, null, -1, -1);

		private static bool isEnabled;

		private static int flushedLogCount;

		public static void Enable()
		{
			isEnabled = true;

			Application.logMessageReceivedThreaded += OnLogMessageReceivedThreaded;
			timer.Change(10000, 10000);
		}

		private static void OnLogMessageReceivedThreaded(string condition, string stackTrace, LogType type)
		{
			var timestamp = Timestamp.Now("yyyy-MM-dd HH:mm:ss.fff");
			var typeText = GetLogLevelString(type);
			// Entries read as timestamp, space, level letter, slash, message, then the stack trace
			// on a new line when present.
			var stacktraceText = string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace;

			queue.Enqueue($"{timestamp} {typeText}/{condition}{stacktraceText}");
		}

		private static string GetLogLevelString(LogType type)
		{
			return type switch
			{
				LogType.Exception => "E",
				LogType.Assert => "E",
				LogType.Error => "E",
				LogType.Warning => "W",
				LogType.Log => "I",
				_ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
			};
		}

		public static void Disable()
		{
			isEnabled = false;

			Application.logMessageReceivedThreaded -= OnLogMessageReceivedThreaded;
			timer.Change(-1, -1);
		}

		private static void OnTimerElapsed(object state)
		{
			if (queue.Count > flushedLogCount)
				Flush();
		}

		public static async void Flush()
		{
			if (isEnabled)
			{
				var fileContent = queue.ToString("\n");

				await PlayFabClientAPIAsync.UploadFile("logs.log", fileContent);

				// Nothing here removes queued entries, so each upload carries the whole captured
				// log, and this count is what the timer compares against.
				flushedLogCount = queue.Count;
			}
		}
	}
}
