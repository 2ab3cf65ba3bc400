/*
 * Writes tagged messages to the Unity console, dropping any entry whose level is below the
 * logger's own level. Instances come only from Default or the Create factories: a Component gives
 * its type name as tag and its GameObject as console context, a Type gives its display name and no
 * context. Each public method picks the level and matching Debug call and hands off to
 * LogInternal.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ElteVan.Mimicry.Utility
{
	public class Logger
	{
		public static readonly Logger Default = new(
			tag: null,
			level: LogLevel.Trace,
			context: null);

		private readonly string prefix;
		private readonly LogLevel level;
		private readonly Object context;

		public LogLevel Level => level;

		private Logger(string tag, LogLevel level, Object context)
		{
			// A null or empty tag gives no prefix; tag "Net" gives "Net: ".
			prefix = string.IsNullOrEmpty(tag) ? "" : tag + ": ";
			this.level = level;
			this.context = context;
		}

		public void Trace(params object[] args)
		{
			LogInternal(LogLevel.Trace, Debug.Log, args);
		}

		public void Log(params object[] args)
		{
			LogInternal(LogLevel.Info, Debug.Log, args);
		}

		public void Warn(params object[] args)
		{
			LogInternal(LogLevel.Warn, Debug.LogWarning, args);
		}

		public void Error(params object[] args)
		{
			LogInternal(LogLevel.Error, Debug.LogError, args);
		}

		public void Error(Exception exception)
		{
			LogInternal(LogLevel.Error, Debug.LogException, exception);
		}

		public static Logger Create<T>(bool enabled)
		{
			return Create(typeof(T), enabled ? LogLevel.Trace : LogLevel.Off);
		}

		public static Logger Create(Component component, LogLevel level = LogLevel.Trace)
		{
			return new Logger(component.GetType().Name, level, context: component.gameObject);
		}

		public static Logger Create<T>(LogLevel level = LogLevel.Trace)
		{
			return Create(typeof(T), level);
		}

		public static Logger Create(Type type, LogLevel level = LogLevel.Trace)
		{
			return new Logger(type.GetDisplayName(), level, context: null);
		}

		private void LogInternal(LogLevel entryLevel, Action<string, Object> entryAction, params object[] args)
		{
			if (entryLevel < level)
			{
				return;
			}

			// Arguments are joined by single spaces with null shown as "null": Log("Found", 3,
			// null) logs "Found 3 null" after the prefix.
			var message = string.Join(" ", args.Select(value => value ?? "null"));
			entryAction(prefix + message, context);
		}

		private void LogInternal(LogLevel entryLevel, Action<Exception, Object> entryAction, Exception exception)
		{
			if (entryLevel < level)
			{
				return;
			}

			entryAction(exception, context);
		}
	}
}
