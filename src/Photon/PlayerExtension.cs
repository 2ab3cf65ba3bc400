/*
 * Wraps a Photon Player's custom properties in typed getters and setters for game state such as
 * load progress, role, death, stun, escape, skins and ping. Each setter builds a fresh Hashtable
 * holding only the keys it changes and passes it to SetCustomProperties, so Photon merges it into
 * the player's existing properties. Getters read CustomProperties through Hashtable extension
 * methods and return a fixed default when a key is absent. Kick state alone lives in
 * LocalProperties. The count helpers apply the per-player checks across a player sequence.
 */
using ExitGames.Client.Photon;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElteVan.Mimicry.Photon
{
	public static class PlayerExtension
	{
		/// <summary>
		/// Rich-text tag pair for wrapping a premium player's display name.
		/// </summary>
		public const string PremiumDisplayNameOpenTag = "<color=#FDB515>";
		public const string PremiumDisplayNameCloseTag = "</color>";

		/// <summary>
		/// Players are identified by their Photon ActorNumber, which is unique within the room.
		/// </summary>
		public static int GetId(this Player player)
		{
			return player.ActorNumber;
		}
		/// <summary>
		/// Same test as the ActivePlayers filters in PhotonNetworkExtension: the player is not
		/// inactive and not marked kicked locally.
		/// </summary>
		public static bool IsActive(this Player player)
		{
			return !player.IsInactive && !player.IsKicked();
		}
		public static void Reset(this Player player)
		{
			// Puts every per-round flag back to its start value in one property update: status
			// Pending, no character view (-1), rating 0 and all listed booleans false.
			ExitGames.Client.Photon.Hashtable settings = new ExitGames.Client.Photon.Hashtable()
				.Reset()
				.SetMenuLoaded(false)
				.SetGameLoaded(false)
				.SetPlayerInstantiatedMenu(false)
				.SetPlayerInstantiatedGame(false)
				.SetCharacterViewID(-1)
				.SetDead(false)
				.SetMonster(false)
				.SetStatus(PlayerStatus.Pending)
				.SetTasksAssigned(false)
				.SetMonsterForm(false)
				.SetStunned(false)
				.SetHatchEscaped(false)
				.SetGateEscaped(false)
				.SetGameRating(0)
				.SetExecution(false);
			player.SetCustomProperties(settings);
		}
		public static PlayerStatus GetStatus(this Player player)
		{
			// A missing status reads as Pending, the same value Reset writes.
			return player.CustomProperties.TryGetStatus(out var status) ? status : PlayerStatus.Pending;
		}
		public static void SetStatus(this Player player, PlayerStatus status)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetStatus(status));
		}

		public static bool IsMenuLoaded(this Player player)
		{
			return player.CustomProperties.IsMenuLoaded();
		}
		/// <summary>
		/// These Set methods only ever write true; Reset is what clears them.
		/// </summary>
		public static void SetMenuLoaded(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetMenuLoaded(true));
		}

		public static bool IsGameLoaded(this Player player)
		{
			return player.CustomProperties.IsGameLoaded();
		}
		public static void SetGameLoaded(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetGameLoaded(true));
		}

		public static void SetCharacterViewID(this Player player, int viewID)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetCharacterViewID(viewID));
		}
		public static int GetCharacterViewID(this Player player)
		{
			// -1 means no character view, the same value Reset stores.
			return player.CustomProperties.TryGetCharacterViewID(out var viewID) ? viewID : -1;
		}

		public static bool IsPlayerInstantiatedMenu(this Player player)
		{
			return player.CustomProperties.IsPlayerInstantiatedMenu();
		}
		public static void SetPlayerInstantiatedMenu(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetPlayerInstantiatedMenu(true));
		}

		public static bool IsPlayerInstantiatedGame(this Player player)
		{
			return player.CustomProperties.IsPlayerInstantiatedGame();
		}
		public static void SetPlayerInstantiatedGame(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetPlayerInstantiatedGame(true));
		}

		public static SkinData GetHumanSkin(this Player player)
		{
			// Returns null when no skin has been stored, so callers must check for it.
			return player.CustomProperties.TryGetHumanSkin(out var data) ? data : null;
		}
		public static void SetHumanSkin(this Player player, SkinData data)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetHumanSkin(data));
		}

		public static MonsterType GetMonsterSkin(this Player player)
		{
			// Falls back to MonsterType.Strong when no skin is stored.
			return player.CustomProperties.TryGetMonsterSkin(out var data) ? data : MonsterType.Strong;
		}
		public static void SetMonsterSkin(this Player player, MonsterType skin)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetMonsterSkin(skin));
		}

		public static CharacterSkills GetSkills(this Player player)
		{
			return player.CustomProperties.TryGetSkills(out var skills) ? skills : null;
		}
		public static void SetSkills(this Player player, CharacterSkills skills)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetSkills(skills));
		}

		public static int GetHumanHumanKillCount(this Player player)
		{
			return player.CustomProperties.TryGetHumanHumanKillCount(out var count) ? count : 0;
		}
		public static void SetHumanHumanKillCount(this Player player, int count)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetHumanHumanKillCount(count));
		}

		public static int GetLevel(this Player player)
		{
			return player.CustomProperties.TryGetLevel(out var level) ? level : 1;
		}
		public static void SetLevel(this Player player, int level)
		{
			// Skips the network update when the value would not change. Because an absent key
			// reads as 1, setting level 1 on a player with no stored level sends nothing.
			if (level == player.GetLevel())
				return;
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetLevel(level));
		}

		public static string GetFlag(this Player player)
		{
			return player.CustomProperties.TryGetFlag(out var flag) ? flag : null;
		}
		public static void SetFlag(this Player player, string value)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetFlag(value));
		}

		public static bool HasPremium(this Player player)
		{
			return player.CustomProperties.HasPremium();
		}
		public static void SetPremium(this Player player, bool value)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetPremium(value));
		}

		public static string GetPreferredLanguage(this Player player)
		{
			// "en" is the fallback language code.
			return player.CustomProperties.TryGetPreferredLanguage(out string language) ? language : "en";
		}
		public static void SetPreferredLanguage(this Player player, string languageCode)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetPreferredLanguage(languageCode));
		}

		public static bool IsAlive(this Player player)
		{
			// Alive only means the dead flag is not set, so a stunned or escaped player still
			// counts as alive.
			return !player.IsDead();
		}
		public static bool IsDead(this Player player)
		{
			return player.CustomProperties.IsDead();
		}
		public static void Kill(this Player player, SpawnedCharacter attacker)
		{
			// Attacker and dead flag go in one table, so other clients receive them in the same
			// property change.
			player.SetCustomProperties(new Hashtable()
				.SetAttacker(attacker)
				.SetDead(true));
		}
		public static SpawnedCharacter GetKiller(this Player player)
		{
			// The attacker key is shared with Stun, so it is reported as a killer only while the
			// dead flag is set. A player who is only stunned returns null.
			return player.IsDead()
				&& player.CustomProperties.TryGetAttacker(out var attacker)
				? attacker
				: null;
		}
		public static void Respawn(this Player player)
		{
			// Unlike Reset on the player, this explicitly writes only the death, monster role,
			// monster form and stun flags, besides the table's own Reset call.
			var hashtable = new ExitGames.Client.Photon.Hashtable()
				.Reset()
				.SetDead(false)
				.SetMonster(false)
				.SetMonsterForm(false)
				.SetStunned(false);
			player.SetCustomProperties(hashtable);
		}

		public static bool IsGateEscaped(this Player player)
		{
			return player.CustomProperties.IsGateEscaped();
		}
		public static void SetGateEscaped(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetGateEscaped(true));
		}

		public static bool IsHatchEscaped(this Player player)
		{
			return player.CustomProperties.IsHatchEscaped();
		}
		public static void SetHatchEscaped(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetHatchEscaped(true));
		}

		public static bool HasMonsterCoupon(this Player player)
		{
			return player.CustomProperties.HasMonsterCoupon();
		}
		public static void SetMonsterCoupon(this Player player, bool value)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetMonsterCoupon(value));
		}

		public static bool IsMonster(this Player player)
		{
			return player.CustomProperties.IsMonster();
		}
		public static bool IsHuman(this Player player)
		{
			// Human is defined as not monster, so the two checks always disagree.
			return !player.IsMonster();
		}
		public static void SetMonster(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetMonster(true));
		}

		public static bool IsStunned(this Player player)
		{
			// True only when the stun key is present and holds true.
			return player.CustomProperties.TryGetStunned(out var result) && result;
		}
		public static void Stun(this Player player, SpawnedCharacter attacker)
		{
			// Records who stunned the player in the same attacker key that Kill uses.
			player.SetCustomProperties(new Hashtable()
				.SetAttacker(attacker)
				.SetStunned(true));
		}
		public static void Unstun(this Player player)
		{
			// Clears the attacker together with the stun flag.
			player.SetCustomProperties(new Hashtable()
				.SetAttacker(null)
				.SetStunned(false));
		}

		public static bool IsMonsterForm(this Player player)
		{
			return player.CustomProperties.IsMonsterForm();
		}
		public static void SetMonsterForm(this Player player, bool value)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetMonsterForm(value));
		}

		public static bool IsAliveHuman(this Player player)
		{
			// Both checks must pass, so a dead player counts in neither alive count.
			return !player.IsDead() && player.IsHuman();
		}
		public static bool IsAliveMonster(this Player player)
		{
			return !player.IsDead() && player.IsMonster();
		}

		public static int CountAliveMonsters(this IEnumerable<Player> players)
		{
			// Counts over whatever sequence is passed. Pass ActivePlayers to leave out inactive or
			// kicked players.
			return players.Count(player => player.IsAliveMonster());
		}
		public static int CountAliveHumans(this IEnumerable<Player> players)
		{
			return players.Count(player => player.IsAliveHuman());
		}
		public static int CountHatchEscaped(this IEnumerable<Player> players)
		{
			return players.Count(player => player.IsHatchEscaped());
		}
		public static int CountGateEscaped(this IEnumerable<Player> players)
		{
			return players.Count(player => player.IsGateEscaped());
		}

		public static bool TryGetGameRating(this Player player, out int value)
		{
			return player.CustomProperties.TryGetGameRating(out value);
		}
		public static void SetGameRating(this Player player, int rating)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable()
				.SetGameRating(rating));
		}

		public static bool AreTasksAssigned(this Player player)
		{
			return player.CustomProperties.AreTasksAssigned();
		}
		public static void SetTasksAssigned(this Player player)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetTasksAssigned(true));
		}

		public static void SetMuted(this Player player, bool isMute)
		{
			player.SetCustomProperties(new Hashtable().SetMuted(isMute));
		}
		public static bool IsMuted(this Player player)
		{
			return player.CustomProperties.IsMuted();
		}

		public static void SetAfk(this Player player, bool isAfk)
		{
			player.SetCustomProperties(new Hashtable().SetAfk(isAfk));
		}
		public static bool IsAfk(this Player player)
		{
			return player.CustomProperties.IsAfk();
		}

		public static void Kick(this Player player, KickReason reason)
		{
			// Only the first kick is recorded. A later call with another reason returns here, so
			// IsKicked(reason) keeps reporting the first reason.
			if (player.LocalProperties.IsKicked())
				return;
			// Stored in LocalProperties instead of being sent with SetCustomProperties. It feeds
			// IsActive and the ActivePlayers filters.
			player.LocalProperties.SetKicked(reason);
		}
		public static bool IsKicked(this Player player)
		{
			return player.LocalProperties.IsKicked();
		}
		public static bool IsKicked(this Player player, KickReason reason)
		{
			return player.LocalProperties.IsKicked(reason);
		}

		public static void SetPing(this Player player, int ping)
		{
			int lastPing = player.GetPing();
			// Skips updates within 10% of the last stored ping, so small jitter does not send a
			// property update each time. Example: with a last ping of 100, a new ping of 108
			// differs by 8, under the limit of 10, so nothing is sent, while 115 is sent. When the
			// stored ping is 0 the limit is 0, so any different value goes out.
			if (Math.Abs(lastPing - ping) <= lastPing * 0.1)
				return;

			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetPing(ping));
		}
		public static int GetPing(this Player player)
		{
			return player.CustomProperties.GetPing();
		}

		public static int GetAge(this Player player)
		{
			// Age falls back to 5 when unset.
			return player.CustomProperties.TryGetAge(out int age) ? age : 5;
		}
		public static void SetAge(this Player player, int age)
		{
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetAge(age));
		}

		public static void Execute(this Player player, Player executioner)
		{
			// The execution flag and the executioner are sent in the same update.
			player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetExecution(true).SetExecutioner(executioner));
		}
		public static bool IsExecuted(this Player player, out Player executioner)
		{
			// Starts as null so the out value is defined when the execution flag is false and the
			// second lookup is skipped.
			executioner = null;
			// True only when the execution flag is set and an executioner can be read back.
			return player.CustomProperties.IsExecuted()
				&& player.CustomProperties.TryGetExecutioner(out executioner);
		}

		public static string ToInfoString(this Player player)
		{
			string typeString = player.IsMonster() ? "monster" : "human";
			// Example: actor 3, a monster with NickName P1, gives "P1 (3, monster)".
			string info = string.Join(", ", player.ActorNumber, typeString);
			return $"{player.NickName} ({info})";
		}
	}
}
