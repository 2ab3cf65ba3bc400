/*
 * Turns a Photon error code and its debug message into an exception, passing the raw message and a
 * localized, player-facing text to LocalizedException. Before the base class is built,
 * GetPhotonErrorString picks the text by switching on known Realtime error codes. Plugin and state
 * errors get extra parsing of the debug message. Anything unmatched is logged as a warning, and
 * the code and message are appended to the generic unknown-error text. Texts come from the
 * GameManager singleton's LocalizedStrings, read each time a message is built.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;
using Photon.Realtime;
using System;

namespace ElteVan.Mimicry.Photon
{
	public class PhotonException : LocalizedException
	{
		private static readonly Logger logger = Logger.Create<PhotonException>(LogLevel.Trace);
		public int ErrorCode { get; }

		private static LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;

		public PhotonException(int errorCode, string debugMessage)
			: base(debugMessage, GetPhotonErrorString(errorCode, debugMessage))
		{
			ErrorCode = errorCode;
		}

		private static string GetPhotonErrorString(int errorCode, string debugMessage)
		{
			switch (errorCode)
			{
				case global::Photon.Realtime.ErrorCode.PluginReportedError:
					return GetPluginReportedErrorString(debugMessage);

				case global::Photon.Realtime.ErrorCode.GameFull:
					return Strings.gameFull;

				case global::Photon.Realtime.ErrorCode.GameClosed:
					return Strings.gameClosed;

				case global::Photon.Realtime.ErrorCode.GameDoesNotExist:
					return Strings.gameDoesNotExist;

				case global::Photon.Realtime.ErrorCode.OperationNotAllowedInCurrentState:
					return GetDisconnectedErrorString(errorCode, debugMessage);

				default:
					return GetUnknownErrorString(errorCode, debugMessage);
			}
		}

		private static string GetDisconnectedErrorString(int errorCode, string debugMessage)
		{
			// A message that names a DisconnectCause is shown in brackets after the unknown-error
			// text. Any other message goes to the logged fallback.
			if (!Enum.TryParse<DisconnectCause>(debugMessage, out _))
				return GetUnknownErrorString(errorCode, debugMessage);
			return $"{Strings.unknownError} [{debugMessage}]";
		}

		private static string GetPluginReportedErrorString(string debugMessage)
		{
			// This exact message selects the join text with no bracketed detail.
			if (debugMessage == "User not authorized to join room.")
				return Strings.pluginReportedErrorJoin;
			return PlayFabScriptExecutionException.TryGetCustomJavascriptError(debugMessage, out var errorResult)
				? $"{Strings.pluginReportedErrorCreate} [{errorResult.Error}]"
				: $"{Strings.pluginReportedErrorJoin} [PluginReportedError {debugMessage}]";
		}

		private static string GetUnknownErrorString(int errorCode, string debugMessage)
		{
			logger.Warn("GetUnknownErrorString", errorCode, debugMessage);
			return $"{Strings.unknownError} [{errorCode} {debugMessage}]";
		}
	}
}
