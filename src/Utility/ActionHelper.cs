/*
 * Wraps callbacks so repeated calls are throttled or debounced in seconds, and runs functions with
 * an exception fallback. The parameterless overloads route through the generic ones with a null
 * argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Utility
{
	public static class ActionHelper
	{
		private static readonly Logger logger = Logger.Create(typeof(ActionHelper), LogLevel.Trace);

		/// <summary>
		/// Throttle action by seconds
		/// </summary>
		public static Action<T> Throttle<T>(Action<T> action, float delay, bool leading)
		{
			// Throttling checks Unity game time against the last accepted call and drops rejected
			// calls. With leading, delay 1 and calls at 10.0, 10.4 and 11.1, only 10.0 and 11.1
			// run; without leading the clock starts at creation.
			var lastEventTime = leading ? 0f : UnityEngine.Time.time;

			return (arg) =>
			{
				if (UnityEngine.Time.time >= lastEventTime + delay)
				{
					lastEventTime = UnityEngine.Time.time;
					action(arg);
				}
			};
		}
		
		/// <summary>
		/// Throttle action by seconds
		/// </summary>
		public static Action Throttle(Action action, float delay, bool leading)
		{
			var throttled = Throttle<object>(_ => { action(); }, delay, leading);
			
			return () => { throttled(null); };
		}

		/// <summary>
		/// Debounce action by seconds
		/// </summary>
		public static Action<T> Debounce<T>(Action<T> action, float delay = 0.5f)
		{
			var cancellation = new CancellationTokenSource();

			return async (arg) =>
			{
				// Cancelling the previous token makes its pending delay throw
				// TaskCanceledException, which is swallowed, so with delay 0.5 a burst of calls
				// runs the action once, 0.5 s after the last.
				cancellation.Cancel();

				try
				{
					cancellation = new CancellationTokenSource();
					
					await Task.Delay(TimeSpan.FromSeconds(delay), cancellation.Token);
					
					action(arg);
				}
				catch (TaskCanceledException) { /* No need to handle */ }
				catch (Exception exception) { logger.Error(exception); }
			};
		}
		
		/// <summary>
		/// Debounce action by seconds
		/// </summary>
		public static Action Debounce(Action action, float delay = 0.5f)
		{
			var debounced = Debounce<object>(_ => { action(); }, delay);
			
			return () => { debounced(null); };
		}

		public static T TryCatch<T>(Func<T> func, Func<Exception, T> onException)
		{
			try
			{
				return func();
			}
			catch (Exception exception)
			{
				return onException(exception);
			}
		}
	}
}
