/*
 * Tracks player reports and tampering for the current room, using a cached copy of the group's
 * report and kick data that drives kicks. Manual reports and tamper reports go to PlayFab
 * functions. Afterwards every client refetches the group data, either through the UpdateGroupData
 * RPC or after a staggered delay. Each change to the cache kicks the characters the data lists as
 * kicked. Incoming property changes, and the properties of newly joined players, are checked
 * against restricted key sets and local validators, and about one time in ten also against a
 * server validator. The first failing key reports the sender for tampering.
 */
#define PHOTON_UNITY_NETWORKING
#define REWIRED_SUPPORT_PLAYER_MOUSE_MAP_CONTROLLERS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Round;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Network;
using ElteVan.Mimicry.Utility.Observables;
using ElteVan.Mimicry.Utility.Security;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Component = UnityEngine.Component;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Player = Photon.Realtime.Player;
using Random = UnityEngine.Random;

namespace ElteVan.Mimicry.Game.Reports
{
	/// <summary>
	/// IOnEventCallback lets OnEvent receive raw Photon events, including property-change events
	/// that carry the sender and target actor numbers.
	/// </summary>
	public class ReportManager : MonoBehaviourPunCallbacks, IOnEventCallback
	{
		/// <summary>
		/// The kick handler sets this only for local kicks with the Timeout or Reports reason.
		/// </summary>
		public KickReason RecentKickReason { get; set; }

		private readonly Subscriptions subscriptions = new();
		/// <summary>
		/// Holds the names of rooms the local player was kicked from for reports. Entries are added
		/// only in OnCharacterKicked and are not removed here.
		/// </summary>
		private readonly List<string> kickedRooms = new();
		/// <summary>
		/// Starts as an empty GroupData and is reset to one on leaving a room. Every SetValue
		/// notifies OnGroupDataChanged, which applies the kicks.
		/// </summary>
		private readonly MutableObservable<GroupData> groupDataCache = new(new GroupData());
		/// <summary>
		/// The same key material is used to encrypt outgoing tamper comments and to decrypt those
		/// received in ReportTamperingRPC.
		/// </summary>
		private readonly ObscuredByteArray password = CryptoHelper.CreateVersionPassword(nameof(ReportManager));

		public override void OnEnable()
		{
			base.OnEnable();

			subscriptions
				.Add(groupDataCache.Subscribe(OnGroupDataChanged))
				.Add(EventBus.Subscribe<CharacterKicked>(OnCharacterKicked))
				.Add(EventBus.Subscribe<LocalPlayerBanned>(OnLocalPlayerBanned));
		}

		public bool IsKickedRoom(string roomCode)
		{
			return kickedRooms.Contains(roomCode);
		}

		/// <summary>
		/// Does nothing if the target is already kicked, if the local player already filed a
		/// non-tampering report on them, or if the reason is cheating while the local player is
		/// dead. Otherwise the cache is replaced with the data the service returns.
		/// </summary>
		public async Task Report(SpawnedCharacter character, ReportReason reason, string comment)
		{
			logger.Warn("Report", character.NickName, reason, comment);

			if (character.IsKicked() || IsCharacterReportExist(character)
				|| (reason == ReportReason.Cheating && PhotonNetwork.LocalPlayer.IsDead())) return;

			var reportData = await PlayFabFunctions.ReportUser(character.Id, reason, comment);

			groupDataCache.SetValue(reportData); // Update the local cache immediately
			photonView.RPC(nameof(UpdateGroupData), RpcTarget.Others); // Sync with other players
		}

		[PunRPC]
		private async void UpdateGroupData()
		{
			logger.Trace(nameof(UpdateGroupData));

			var reportData = await PlayFabFunctions.GetGroupData();
			
			groupDataCache.SetValue(reportData);
		}

		public async void ReportObscuredCheatingDetected()
		{
			var detectionInfo = ObscuredCheatingDetector.Instance.LastDetectionInfo;
			var detectionTypeName = detectionInfo.SourceType.GetDisplayName();
			// Both values are cut to 10 characters so the comment stays short.
			var oldValue = PlayFabJsonUtility.ToJson(detectionInfo.ObscuredValue).Truncate(10);
			var newValue = PlayFabJsonUtility.ToJson(detectionInfo.FakeValue).Truncate(10);
			var comment = $"Changed {detectionTypeName} value from {oldValue} to invalid {newValue}";
			var encrypted = CryptoHelper.EncryptRPCString(comment, password);

			photonView.RPC(nameof(ReportTamperingRPC), RpcTarget.Others, encrypted);
			// For the local player, ReportTampering files nothing itself. It only waits and
			// refetches, so the service report of this detection comes from the peers that receive
			// the RPC.
			await ReportTampering(PhotonNetwork.LocalPlayer, comment);

			EventBus.Dispatch(new UserEvent("cheater", "change_value"));
		}

		public async void ReportSpeedHackDetected()
		{
			var timeScale = Time.timeScale;
			var comment = $"Changed speed with time scale {timeScale}";
			var encrypted = CryptoHelper.EncryptRPCString(comment, password);

			// Reset once the altered scale has been captured for the comment and event.
			Time.timeScale = 1f;

			photonView.RPC(nameof(ReportTamperingRPC), RpcTarget.Others, encrypted);
			await ReportTampering(PhotonNetwork.LocalPlayer, comment);

			// Example: a time scale of 1.03 differs by 0.03, which is within 0.05, so it is logged
			// as "ok"; a scale of 2 gives "not_ok".
			var value = Math.Abs(timeScale - 1f) > 0.05f ? "not_ok" : "ok";
			EventBus.Dispatch(new UserEvent("cheater", $"speedhack_{value}"));
		}

		public async void ReportDirectCallDetected(string message)
		{
			var encrypted = CryptoHelper.EncryptRPCString(message, password);

			photonView.RPC(nameof(ReportTamperingRPC), RpcTarget.Others, encrypted);
			await ReportTampering(PhotonNetwork.LocalPlayer, message);

			EventBus.Dispatch(new UserEvent("cheater", "direct_call"));
		}

		[PunRPC]
		private async void ReportTamperingRPC(byte[] encrypted, PhotonMessageInfo info)
		{
			var sender = info.Sender;

			if (sender.IsKicked()) return;

			string comment;
			if (encrypted == null)
				comment = $"Report is empty: null";
			else if (encrypted.Length == 0)
				comment = $"Report is empty: 0 bytes";
			else if (encrypted.Length > 512)
				comment = $"Report is too big: {encrypted.Length} bytes";
			else
				comment = ActionHelper.TryCatch(() => CryptoHelper.DecryptRPCString(encrypted, password),
					e => $"Report decryption failed with {e.GetType().GetDisplayValue()}: {e.Message} ({Convert.ToBase64String(encrypted)})");

			await ReportTampering(sender, comment);
		}

		/// <summary>
		/// Counts distinct reporters, not reports. Example: reports on A by X, X and Y give 2.
		/// </summary>
		public int GetReporterCount(string playerId)
		{
			return groupDataCache.GetValueSync().reports
				.Where(report => report.playerId == playerId)
				.GroupBy(report => report.reporterId)
				.Count();
		}

		public Task<int> GetAutoKickReporterCount()
		{
			return UserService.AutoKickReporterCount.GetValue();
		}

		public override async void OnJoinedRoom()
		{
			// A small delay to ensure that the player reports data are up to date when the player joins a lobby
			await Task.Delay(1000);
			UpdateGroupData();
		}

		public override async void OnPlayerEnteredRoom(Player newPlayer)
		{
			await ValidatePlayerPropertiesInit(newPlayer);
		}

		/// <summary>
		/// A clone of the properties is enumerated so that updates arriving during the awaits
		/// cannot invalidate the loop. The joined player is the one reported, and checking stops at
		/// the first invalid key.
		/// </summary>
		private async Task ValidatePlayerPropertiesInit(Player player)
		{
			if (player.IsKicked())
				return;

			foreach (var (key, value) in (Dictionary<object, object>) player.CustomProperties.Clone())
			{
				if (playerKeysLocalValidators.TryGetValue(key, out var localValidator) && !localValidator(player, value))
				{
					var propertyName = key.ToPlayerKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Initialized property {propertyName} of player {player.UserId} to local invalid {invalidValue}";

					await ReportTampering(player, comment);

					return;
				}

				var shouldValidateOnServer = playerKeysServerValidators.TryGetValue(key, out var serverValidator)
													&& Random.value < 0.1f; // Chance of checking property on server
				if (shouldValidateOnServer)
					shouldValidateOnServer = !await serverValidator(player, value);

				if (shouldValidateOnServer)
				{
					var propertyName = key.ToPlayerKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Initialized property {propertyName} of player {player.UserId} to server invalid {invalidValue}";

					await ReportTampering(player, comment);

					return;
				}
			}
		}

		/// <summary>
		/// Only PropertiesChanged events are handled. A target actor number above zero means player
		/// properties changed; a missing one reads as 0 and is treated as a room change. Actors no
		/// longer found in the room are skipped.
		/// </summary>
		public async void OnEvent(EventData e)
		{
			if (e.Code == EventCode.PropertiesChanged)
			{
				e.Parameters.TryGetValue((byte) ParameterCode.ActorNr, out int actorNumber);
				e.Parameters.TryGetValue((byte) ParameterCode.TargetActorNr, out int targetActorNumber);
				Hashtable properties = (Hashtable) e.Parameters[(byte) ParameterCode.Properties];

				if (targetActorNumber > 0)
				{
					var senderPlayer = PhotonNetwork.CurrentRoom.GetPlayer(actorNumber);
					var targetPlayer = PhotonNetwork.CurrentRoom.GetPlayer(targetActorNumber);

					if (senderPlayer != null && targetPlayer != null)
						await ValidatePlayerPropertiesChange(senderPlayer, targetPlayer, properties);
				}
				else
				{
					var senderPlayer = PhotonNetwork.CurrentRoom.GetPlayer(actorNumber);

					if (senderPlayer != null)
						await ValidateRoomPropertiesChange(senderPlayer, PhotonNetwork.CurrentRoom, properties);
				}
			}
		}

		/// <summary>
		/// Checks run in a fixed order for each changed key: keys nobody may change, keys only
		/// their owner may change, local validators, then the random server check. The sender is
		/// reported rather than the target, and only the first failure is reported.
		/// </summary>
		private async Task ValidatePlayerPropertiesChange(Player senderPlayer, Player targetPlayer, Hashtable changedProps)
		{
			if (senderPlayer.IsKicked())
				return;

			var areSamePlayers = Equals(senderPlayer, targetPlayer);
			var areDifferentPlayers = !areSamePlayers;

			foreach (DictionaryEntry entry in changedProps)
			{
				var (key, value) = entry;

				if (restrictedChangePlayerKeys.Contains(key))
				{
					var propertyName = key.ToPlayerKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Changed property {propertyName} of player {targetPlayer.UserId} to {invalidValue}";

					await ReportTampering(senderPlayer, comment);

					return;
				}

				// This applies only when someone other than the owner changed the key and the
				// target player is still active.
				if (restrictedOtherChangePlayerKeys.Contains(key) & areDifferentPlayers && targetPlayer.IsActive())
				{
					var propertyName = key.ToPlayerKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Changed property {propertyName} of another player {targetPlayer.UserId} to {invalidValue}";

					await ReportTampering(senderPlayer, comment);

					return;
				}

				if (playerKeysLocalValidators.TryGetValue(key, out var localValidator) && !localValidator(targetPlayer, value))
				{
					var propertyName = key.ToPlayerKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Changed property {propertyName} of player {targetPlayer.UserId} to local invalid {invalidValue}";

					await ReportTampering(senderPlayer, comment);

					return;
				}

				var shouldValidateOnServer = playerKeysServerValidators.TryGetValue(key, out var serverValidator)
				                             && Random.value < 0.1f; // Chance of checking property on server
				if (shouldValidateOnServer)
					shouldValidateOnServer = !await serverValidator(targetPlayer, value);

				if (shouldValidateOnServer)
				{
					var propertyName = key.ToPlayerKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Changed property {propertyName} of player {targetPlayer.UserId} to server invalid {invalidValue}";

					await ReportTampering(senderPlayer, comment);

					return;
				}
			}
		}

		/// <summary>
		/// Unlike the player check, this loop does not stop at the first hit. Each restricted key
		/// in one change produces its own awaited report.
		/// </summary>
		private async Task ValidateRoomPropertiesChange(Player senderPlayer, Room room, Hashtable changedProps)
		{
			if (senderPlayer.IsKicked())
				return;

			foreach (DictionaryEntry entry in changedProps)
			{
				var (key, value) = entry;

				if (restrictedChangeRoomKeys.Contains(key))
				{
					var propertyName = key.ToRoomKeyString();
					var invalidValue = key.ToValueString(value);
					var comment = $"Changed property {propertyName} of room {room.Name} to {invalidValue}";

					await ReportTampering(senderPlayer, comment);
				}
			}
		}

		/// <summary>
		/// Example: the highest actor number is 5, so maxActorNumber is 6. If the local actor is 3
		/// and no report exists yet, it waits 3 s, reports, waits 6 − 3 = 3 s and then refetches.
		/// If a report exists or the player is local, it only waits 6 s and refetches. This
		/// staggering lets the reporter with the lowest actor number reach the service first.
		/// </summary>
		private async Task ReportTampering(Player player, string comment)
		{
			var isLocalPlayer = player.IsLocal;
			var isReportExist = isLocalPlayer || IsTamperingReportExist(player);

			var maxActorNumber = PhotonNetworkExtension.Players.Max(p => p.ActorNumber) + 1; // +1 makes service report after local client
			var actorNumber = isReportExist ? 0 : PhotonNetwork.LocalPlayer.ActorNumber;
			var updateDelay = maxActorNumber - actorNumber;

			if (!isLocalPlayer && !isReportExist)
			{
				await Task.Delay(actorNumber * 1000); // Adding delay based on the sender player number in the room to reduce the number of reports being sent to the service

				await PlayFabFunctions.ReportUser(player.UserId, ReportReason.Tampering, comment);
			}

			await Task.Delay(updateDelay * 1000);

			UpdateGroupData();
		}

		/// <summary>
		/// Tampering reports are excluded, so an automatic tamper report does not block a manual
		/// report on the same character.
		/// </summary>
		private bool IsCharacterReportExist(SpawnedCharacter character)
		{
			return IsReportExist(report =>
				report.reporterId == PhotonNetwork.LocalPlayer.UserId &&
				report.playerId == character.Id &&
				report.reason != ReportReason.Tampering);
		}

		private bool IsTamperingReportExist(Player player)
		{
			return IsReportExist(report =>
				report.reporterId == PhotonNetwork.LocalPlayer.UserId &&
				report.playerId == player.UserId &&
				report.reason == ReportReason.Tampering);
		}

		/// <summary>
		/// Reads the cached group data synchronously, so the result reflects the last fetch, not
		/// the service's current state.
		/// </summary>
		private bool IsReportExist(Func<GroupReport, bool> predicate)
		{
			var reports = groupDataCache.GetValueSync().reports;
			var existingReport = reports.Any(predicate);

			return existingReport;
		}

		private void OnGroupDataChanged(GroupData groupData)
		{
			logger.Trace(nameof(OnGroupDataChanged), groupData.reports.Length, "reports", groupData.kicks.Length, "kicks");

			CheckKicks(groupData);
		}

		private void CheckKicks(GroupData groupData)
		{
			// A player id in the kick list that has no spawned character is skipped.
			foreach (var playerId in groupData.kicks)
			{
				var character = SpawnManager.Instance.GetCharacter(playerId);
				character?.Kick(KickReason.Reports);
			}
		}

		private void OnCharacterKicked(CharacterKicked e)
		{
			var character = e.character;
			var reason = e.reason;

			// Only kicks of the local player are recorded. A Reports kick also stores the room
			// name so that IsKickedRoom returns true for it, and an unknown reason throws.
			if (character.IsLocalPlayer)
			{
				switch (reason)
				{
					case KickReason.None:
						break;
					case KickReason.Timeout:
						RecentKickReason = KickReason.Timeout;
						break;
					case KickReason.Reports:
						RecentKickReason = KickReason.Reports;
						kickedRooms.Add(PhotonNetwork.CurrentRoom.Name);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public override void OnLeftRoom()
		{
			logger.Trace(nameof(OnLeftRoom));

			// The empty data reaches OnGroupDataChanged with no kicks, and reporter counts for the
			// old room drop to zero.
			groupDataCache.SetValue(new GroupData());
		}

		private void OnLocalPlayerBanned()
		{
			logger.Trace(nameof(OnLocalPlayerBanned));

			// A ban disconnects the local client from Photon entirely.
			PhotonNetwork.Disconnect();
		}

		public override void OnDisable()
		{
			base.OnDisable();

			subscriptions.UnsubscribeAll();
		}

		private static readonly Logger logger = Logger.Create<ReportManager>(LogLevel.Trace);
		/// <summary>
		/// These keys are reported whenever any client changes them, including their owner.
		/// </summary>
		private static readonly HashSet<object> restrictedChangePlayerKeys = new()
		{
			ActorProperties.UserId,
			"Age",
			"Flag",
			"MonsterSkin",
			"PreferredLanguage",
			"Skills"
		};
		/// <summary>
		/// These keys may be changed only by their owner; a change by another client to an active
		/// player is reported.
		/// </summary>
		private static readonly HashSet<object> restrictedOtherChangePlayerKeys = new()
		{
			ActorProperties.PlayerName,
			"IsMuted",
			"HasMonsterCoupon",
			"HasPremium", // Should be checked by each client
			"HumanSkin",
			"Level",
			"HumanHumanKillCount",
			"Ping"
		};
		/// <summary>
		/// These validators return false for an invalid value. A name must be 3 to 25 characters
		/// long after the premium colour tags are stripped and must not contain bad text. In
		/// Default mode, IsMonster set to true is valid only if at most one active player counts as
		/// a monster. IsMonsterForm may be true only for a monster. Level must be an int from 1 to
		/// 50.
		/// </summary>
		private static readonly Dictionary<object, Func<Player, object, bool>> playerKeysLocalValidators = new()
		{
			[ActorProperties.PlayerName] = (player, value) =>
			{
				var newNickname = value.ToString();
				var normalizedNickname = player.HasPremium() ? newNickname.Replace("<color=#FDB515>", "").Replace("</color>", "") : newNickname;
				var normalizedLength = normalizedNickname.Length;

				if (normalizedLength is < 3 or > 25)
					return false;

				var containsBadText = BadTextManager.Contains(normalizedNickname);

				return !containsBadText;
			},
			["IsMonster"] = (_, value) =>
			{
				if (value is bool isMonster && isMonster)
				{
					var modeType = PhotonNetwork.CurrentRoom.GetMode();

					return modeType != GameMode.Default || PhotonNetworkExtension.ActivePlayers.Count(p => p.IsMonster()) <= 1;
				}

				return true;
			},
			["IsMonsterForm"] = (player, value) =>
			{
				return (value is bool isMonsterForm && !isMonsterForm) || player.IsMonster();
			},
			["Level"] = (_, value) =>
			{
				if (value is int level)
				{
					return level is >= 1 and <= 50;
				}

				return false;
			},
			["Execution"] = (player, value) =>
			{
				// An Execution value of true is accepted only in Default mode, and only if the
				// player is executed. GetKiller on the out player must return an id equal to this
				// player's user id. The player's human kill count must also reach the remote
				// maxHumanKill. Every other true value is rejected, and false is always accepted.
				if (value is bool isExecution && isExecution)
				{
					var modeType = PhotonNetwork.CurrentRoom.GetMode();

					if (modeType == GameMode.Default && player.IsExecuted(out var killerPlayer))
					{
						var owner = killerPlayer.GetKiller();
						var killCount = player.GetHumanHumanKillCount();

						if (Equals(owner?.Id, player.UserId))
						{
							var humanHumanKillCount = RemoteConfigManager.Instance.CurrentConfig.maxHumanKill;

							return killCount >= humanHumanKillCount;
						}
					}

					return false;
				}

				return true;
			},
			["HumanSkin"] = (player, value) =>
			{
				// The value must parse as SkinData and have a valid hair colour. One listed skin
				// is accepted only for a single hard-coded user id.
				var stringValue = value.ToString();

				if (PlayFabJsonUtility.TryParse<SkinData>(stringValue, out var skinData))
				{
					var hasValidHairColor = skinData.hairColor.IsValid;
					var hasHoodieEdward = skinData.skins.Contains("HoodieEdward") && player.UserId != "A0B1C2D3E4F50617";

					if (hasValidHairColor && !hasHoodieEdward)
						return true;
				}

				return false;
			}
		};
		/// <summary>
		/// These validators ask PlayFab. Flag must equal the stored flag. HasPremium set to true
		/// requires an active membership, and false always passes. HumanSkin must parse and be
		/// approved by the service, and an unparsable skin fails.
		/// </summary>
		private static readonly Dictionary<object, Func<Player, object, Task<bool>>> playerKeysServerValidators = new()
		{
			["Flag"] = async (player, value) =>
			{
				var flag = await PlayFabFunctions.GetFlag(player.UserId);
				var isFlagCorrect = Equals(value, flag);

				return isFlagCorrect;
			},
			["HasPremium"] = async (player, value) =>
			{
				if (value is bool hasPremium && hasPremium)
				{
					var membership = await PlayFabFunctions.GetPremiumMembership(player.UserId);

					return membership is {IsActive: true};
				}

				return true;
			},
			["HumanSkin"] = async (player, value) =>
			{
				var stringValue = value.ToString();

				if (PlayFabJsonUtility.TryParse<SkinData>(stringValue, out var skinData))
				{
					var skinAccess = await PlayFabFunctions.ValidateSkin(player.UserId, skinData);

					return skinAccess;
				}

				return false;
			}
		};
		/// <summary>
		/// Any change to these room keys that arrives through a property event reports the sender.
		/// </summary>
		private static readonly HashSet<object> restrictedChangeRoomKeys = new()
		{
			"Version",
			"Mode",
			"RoundCount"
		};
	}
}
