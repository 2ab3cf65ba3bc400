/*
 * Extension methods on Photon's Hashtable that read and write room and player custom properties
 * under fixed string keys. Each setter writes into the table and hands back that same instance, so
 * several calls can be chained to build one property update. Each getter reads a typed value
 * through TryCastValue, and each boolean query goes through ContainsValue. Skins and skills travel
 * as JsonUtility strings and the version as a SemVer string. The attacker is stored as a
 * SpawnManager character id and the executioner as an actor number, each turned back into an
 * object when read. The two string formatters turn a table into a log line, naming Photon's byte
 * keys and printing enum-valued custom keys by name.
 */
using ExitGames.Client.Photon;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Age;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Realtime;
using System.Linq;
using UnityEngine;
using Player = Photon.Realtime.Player;

namespace ElteVan.Mimicry.Photon
{
    /// <summary>
    /// The string constants are the names every client reads and writes on the network, so renaming
    /// one stops clients from seeing values that others set under the old name.
    /// </summary>
    public static class HashtableExtension
    {
        #region Room
        /// <summary>
        /// Holds the text produced by SemVer.ToString in SetVersion and read back by SemVer.Parse
        /// in TryGetVersion.
        /// </summary>
        public const string VersionPropertyKey = "Version";
        public const string GameIdPropertyKey = "GameId";
        public const string ModePropertyKey = "Mode";
        public const string PreferredLanguagePropertyKey = "PreferredLanguage";
        public const string MedLevelPropertyKey = "MedLevel";
        public const string AgeCategoryPropertyKey = "AgeCategory";
        public const string RoundCountPropertyKey = "RoundCount";
        public const string MapPropertyKey = "Map";
        public const string GamePhasePropertyKey = "GamePhase";
        public const string FinishReasonPropertyKey = "FinishReason";
        #endregion

        #region Player
        /// <summary>
        /// A flag that is only ever set to true; no method here clears it.
        /// </summary>
        public const string ResetPropertyKey = "Reset";
        public const string PingPropertyKey = "Ping";
        public const string IsAfkPropertyKey = "IsAfk";
        public const string IsMenuLoadedPropertyKey = "IsMenuLoaded";
        public const string IsGameLoadedPropertyKey = "IsGameLoaded";
        public const string CharacterViewIDKey = "CharacterViewID";
        public const string IsPlayerInstantiatedMenuPropertyKey = "IsPlayerInstantiatedMenu";
        public const string IsPlayerInstantiatedGamePropertyKey = "IsPlayerInstantiatedGame";
        public const string HumanSkinPropertyKey = "HumanSkin";
        public const string MonsterSkinPropertyKey = "MonsterSkin";
        public const string SkillsPropertyKey = "Skills";
        public const string LevelPropertyKey = "Level";
        public const string HumanHumanKillCountPropertyKey = "HumanHumanKillCount";
        public const string FlagPropertyKey = "Flag";
        public const string StatusPropertyKey = "Status";
        public const string IsKickedPropertyKey = "IsKicked";
        /// <summary>
        /// Holds a SpawnedCharacter Id string, or "-1" when SetAttacker is given null.
        /// </summary>
        public const string AttackerIdPropertyKey = "AttackerId";
        public const string IsDeadPropertyKey = "IsDead";
        public const string IsHatchEscapedPropertyKey = "IsHatchEscaped";
        public const string IsGateEscapedPropertyKey = "IsGateEscaped";
        public const string HasMonsterCouponPropertyKey = "HasMonsterCoupon";
        public const string IsMonsterKey = "IsMonster";
        public const string IsMonsterFormKey = "IsMonsterForm";
        public const string IsStunnedPropertyKey = "IsStunned";
        public const string GameRatingPropertyKey = "GameRating";
        public const string AreTasksAssignedPropertyKey = "AreTasksAssigned";
        public const string IsMutedPropertyKey = "IsMuted";
        public const string AgePropertyKey = "Age";
        public const string HasPremiumPropertyKey = "HasPremium";
        public const string ExecutionPropertyKey = "Execution";
        /// <summary>
        /// Holds the executioner's Photon ActorNumber as an int, not a Player object.
        /// </summary>
        public const string ExecutionerIdPropertyKey = "ExecutionerId";
        #endregion

        #region Getter / Setter
        /// <summary>
        /// Each one-line boolean query is true only when the key exists and holds true, so a
        /// missing key and a stored false both read as false.
        /// </summary>
        public static bool IsReset(this Hashtable props) => props.ContainsValue(ResetPropertyKey, true);
        public static Hashtable Reset(this Hashtable props) => props.SetValue(ResetPropertyKey, true);
        public static bool IsMenuLoaded(this Hashtable props) => props.ContainsValue(IsMenuLoadedPropertyKey, true);
        public static Hashtable SetMenuLoaded(this Hashtable props, bool value) => props.SetValue(IsMenuLoadedPropertyKey, value);
        public static bool IsGameLoaded(this Hashtable props) => props.ContainsValue(IsGameLoadedPropertyKey, true);
        public static Hashtable SetGameLoaded(this Hashtable props, bool value) => props.SetValue(IsGameLoadedPropertyKey, value);
        public static Hashtable SetCharacterViewID(this Hashtable props, int value) => props.SetValue(CharacterViewIDKey, value);
        /// <summary>
        /// Returns false when the key is absent, letting callers tell "no view yet" apart from any
        /// particular view id.
        /// </summary>
        public static bool TryGetCharacterViewID(this Hashtable props, out int viewID) => props.TryCastValue(CharacterViewIDKey, out viewID);
        public static bool IsPlayerInstantiatedMenu(this Hashtable props) => props.ContainsValue(IsPlayerInstantiatedMenuPropertyKey, true);
        public static Hashtable SetPlayerInstantiatedMenu(this Hashtable props, bool value) => props.SetValue(IsPlayerInstantiatedMenuPropertyKey, value);
        public static bool IsPlayerInstantiatedGame(this Hashtable props) => props.ContainsValue(IsPlayerInstantiatedGamePropertyKey, true);
        public static Hashtable SetPlayerInstantiatedGame(this Hashtable props, bool value) => props.SetValue(IsPlayerInstantiatedGamePropertyKey, value);
        public static bool HasPremium(this Hashtable props) => props.ContainsValue(HasPremiumPropertyKey, true);
        public static Hashtable SetPremium(this Hashtable props, bool value) => props.SetValue(HasPremiumPropertyKey, value);
        /// <summary>
        /// Reads the skin as a JSON string. When there is no such string, the out value is null and
        /// the result false; otherwise the JSON is deserialized into a new SkinData.
        /// </summary>
        public static bool TryGetHumanSkin(this Hashtable props, out SkinData skinData)
        {
            if (!props.TryCastValue(HumanSkinPropertyKey, out string json))
            {
                skinData = null;
                return false;
            }

            skinData = JsonUtility.FromJson<SkinData>(json);
            return true;
        }

        /// <summary>
        /// Serializes with JsonUtility, so only the SkinData fields that JsonUtility handles reach
        /// other clients through this property.
        /// </summary>
        public static Hashtable SetHumanSkin(this Hashtable props, SkinData value)
        {
            string json = JsonUtility.ToJson(value);
            return props.SetValue(HumanSkinPropertyKey, json);
        }

        /// <summary>
        /// Unlike the human skin, the monster skin is stored as the MonsterType value itself, with
        /// no JSON step, and read back with the same type.
        /// </summary>
        public static bool TryGetMonsterSkin(this Hashtable props, out MonsterType skin)
        {
            return props.TryCastValue(MonsterSkinPropertyKey, out skin);
        }

        public static Hashtable SetMonsterSkin(this Hashtable props, MonsterType value)
        {
            return props.SetValue(MonsterSkinPropertyKey, value);
        }

        /// <summary>
        /// Same pattern as TryGetHumanSkin: a missing string yields null and false, and a present
        /// one is deserialized from JSON.
        /// </summary>
        public static bool TryGetSkills(this Hashtable props, out CharacterSkills skills)
        {
            if (!props.TryCastValue(SkillsPropertyKey, out string json))
            {
                skills = null;
                return false;
            }

            skills = JsonUtility.FromJson<CharacterSkills>(json);
            return true;
        }

        /// <summary>
        /// Serialized with JsonUtility so the skill set travels as a single string property,
        /// matching the JSON read in TryGetSkills.
        /// </summary>
        public static Hashtable SetSkills(this Hashtable props, CharacterSkills skills)
        {
            string json = JsonUtility.ToJson(skills);
            return props.SetValue(SkillsPropertyKey, json);
        }

        public static bool TryGetLevel(this Hashtable props, out int level)
        {
            return props.TryCastValue(LevelPropertyKey, out level);
        }

        public static Hashtable SetLevel(this Hashtable props, int level)
        {
            return props.SetValue(LevelPropertyKey, level);
        }

        public static bool TryGetHumanHumanKillCount(this Hashtable props, out int count)
        {
            return props.TryCastValue(HumanHumanKillCountPropertyKey, out count);
        }

        public static Hashtable SetHumanHumanKillCount(this Hashtable props, int count)
        {
            return props.SetValue(HumanHumanKillCountPropertyKey, count);
        }

        public static bool TryGetFlag(this Hashtable props, out string value)
        {
            return props.TryCastValue(FlagPropertyKey, out value);
        }

        public static Hashtable SetFlag(this Hashtable props, string value)
        {
            return props.SetValue(FlagPropertyKey, value);
        }

        /// <summary>
        /// True when the key is present and ContainsValue does not match KickReason.None. A missing
        /// key gives false, None gives false, and any other reason gives true.
        /// </summary>
        public static bool IsKicked(this Hashtable props)
        {
            return props.ContainsKey(IsKickedPropertyKey)
                   && !props.ContainsValue(IsKickedPropertyKey, KickReason.None);
        }

        /// <summary>
        /// Exact match against one reason; unlike the overload above, asking for KickReason.None is
        /// true when None is stored.
        /// </summary>
        public static bool IsKicked(this Hashtable props, KickReason expected)
        {
            return props.ContainsValue(IsKickedPropertyKey, expected);
        }

        /// <summary>
        /// Kicking is recorded by storing the reason, so storing KickReason.None makes the
        /// parameterless IsKicked false again while the key stays present.
        /// </summary>
        public static Hashtable SetKicked(this Hashtable props, KickReason reason)
        {
            return props.SetValue(IsKickedPropertyKey, reason);
        }

        public static bool TryGetMode(this Hashtable props, out GameMode mode)
        {
            return props.TryCastValue(ModePropertyKey, out mode);
        }

        public static Hashtable SetMode(this Hashtable props, GameMode mode)
        {
            return props.SetValue(ModePropertyKey, mode);
        }

        /// <summary>
        /// Shortcut for a single phase check; false when the phase is missing as well as when it
        /// differs.
        /// </summary>
        public static bool IsGamePhase(this Hashtable props, GamePhase expected)
        {
            return props.ContainsValue(GamePhasePropertyKey, expected);
        }

        public static bool TryGetGamePhase(this Hashtable props, out GamePhase phase)
        {
            return props.TryCastValue(GamePhasePropertyKey, out phase);
        }

        public static Hashtable SetGamePhase(this Hashtable props, GamePhase phase)
        {
            return props.SetValue(GamePhasePropertyKey, phase);
        }

        public static bool TryGetFinishReason(this Hashtable props, out FinishReason reason)
        {
            return props.TryCastValue(FinishReasonPropertyKey, out reason);
        }

        public static Hashtable SetFinishReason(this Hashtable props, FinishReason reason)
        {
            return props.SetValue(FinishReasonPropertyKey, reason);
        }

        /// <summary>
        /// The value is stored under GameId, whatever name the out parameter carries.
        /// </summary>
        public static bool TryGetGameId(this Hashtable props, out string roundId)
        {
            return props.TryCastValue(GameIdPropertyKey, out roundId);
        }

        public static Hashtable SetGameId(this Hashtable props, string roundId)
        {
            return props.SetValue(GameIdPropertyKey, roundId);
        }

        public static bool TryGetRoundCount(this Hashtable props, out int roundCount)
        {
            return props.TryCastValue(RoundCountPropertyKey, out roundCount);
        }

        public static Hashtable SetRoundCount(this Hashtable props, int roundCount)
        {
            return props.SetValue(RoundCountPropertyKey, roundCount);
        }

        /// <summary>
        /// Checks only which keys are present, not their values, so it fits a table of changed
        /// properties. Any one of language, level or age makes it true, even if the new value
        /// equals the old.
        /// </summary>
        public static bool HasRankingRelatedChanges(this Hashtable props)
        {
            return props.ContainsKey(PreferredLanguagePropertyKey) 
                   || props.ContainsKey(LevelPropertyKey)
                   || props.ContainsKey(AgePropertyKey);
        }

        public static bool TryGetPreferredLanguage(this Hashtable props, out string languageCode)
        {
            return props.TryCastValue(PreferredLanguagePropertyKey, out languageCode);
        }

        public static Hashtable SetPreferredLanguage(this Hashtable props, string languageCode)
        {
            return props.SetValue(PreferredLanguagePropertyKey, languageCode);
        }

        /// <summary>
        /// MedLevel is read and written as a float, unlike Level, which is an int.
        /// </summary>
        public static bool TryGetMedLevel(this Hashtable props, out float level)
        {
            return props.TryCastValue(MedLevelPropertyKey, out level);
        }

        public static Hashtable SetMedLevel(this Hashtable props, float level)
        {
            return props.SetValue(MedLevelPropertyKey, level);
        }

        public static bool TryGetAgeCategory(this Hashtable props, out AgeCategory ageCategory)
        {
            return props.TryCastValue(AgeCategoryPropertyKey, out ageCategory);
        }

        public static Hashtable SetAgeCategory(this Hashtable props, AgeCategory ageCategory)
        {
            return props.SetValue(AgeCategoryPropertyKey, ageCategory);
        }

        /// <summary>
        /// A missing version yields SemVer.zero and false. A present string is parsed with
        /// SemVer.Parse, mirroring the ToString written by SetVersion.
        /// </summary>
        public static bool TryGetVersion(this Hashtable props, out SemVer version)
        {
            if (!props.TryCastValue(VersionPropertyKey, out string versionStr))
            {
                version = SemVer.zero;
                return false;
            }

            version = SemVer.Parse(versionStr);
            return true;
        }

        public static Hashtable SetVersion(this Hashtable props, SemVer version)
        {
            return props.SetValue(VersionPropertyKey, version.ToString());
        }

        public static bool TryGetStatus(this Hashtable props, out PlayerStatus status)
        {
            return props.TryCastValue(StatusPropertyKey, out status);
        }

        public static Hashtable SetStatus(this Hashtable props, PlayerStatus value)
        {
            return props.SetValue(StatusPropertyKey, value);
        }

        public static bool IsHatchEscaped(this Hashtable props) => props.ContainsValue(IsHatchEscapedPropertyKey, true);
        public static Hashtable SetHatchEscaped(this Hashtable props, bool value) => props.SetValue(IsHatchEscapedPropertyKey, value);

        /// <summary>
        /// Resolves in two steps: read the stored id, then ask the scene's SpawnManager for that
        /// character. The result is true only when the lookup returns a character, so a stored id
        /// with no matching character gives false and null. SpawnManager is only reached when an id
        /// is present.
        /// </summary>
        public static bool TryGetAttacker(this Hashtable props, out SpawnedCharacter attacker)
        {
            attacker = props.TryGetAttackerId(out string id) ? SceneSingleton<SpawnManager>.Instance.GetCharacter(id) : null;
            return attacker != null;
        }

        /// <summary>
        /// Private because callers are expected to work with SpawnedCharacter objects through
        /// TryGetAttacker and SetAttacker rather than raw ids.
        /// </summary>
        private static bool TryGetAttackerId(this Hashtable props, out string attackerId)
        {
            return props.TryCastValue(AttackerIdPropertyKey, out attackerId);
        }

        /// <summary>
        /// A null attacker writes "-1" instead of removing the key, so the key remains present and
        /// TryGetAttacker then depends on the lookup for "-1".
        /// </summary>
        public static Hashtable SetAttacker(this Hashtable props, SpawnedCharacter attacker) => props.SetValue(AttackerIdPropertyKey, attacker?.Id ?? "-1");
        public static bool IsDead(this Hashtable props) => props.ContainsValue(IsDeadPropertyKey, true);
        public static Hashtable SetDead(this Hashtable props, bool value) => props.SetValue(IsDeadPropertyKey, value);
        public static bool IsGateEscaped(this Hashtable props) => props.ContainsValue(IsGateEscapedPropertyKey, true);
        public static Hashtable SetGateEscaped(this Hashtable props, bool value) => props.SetValue(IsGateEscapedPropertyKey, value);
        public static bool HasMonsterCoupon(this Hashtable props) => props.ContainsValue(HasMonsterCouponPropertyKey, true);
        public static Hashtable SetMonsterCoupon(this Hashtable props, bool value) => props.SetValue(HasMonsterCouponPropertyKey, value);
        public static bool IsMonster(this Hashtable props) => props.ContainsValue(IsMonsterKey, true);
        public static Hashtable SetMonster(this Hashtable props, bool value) => props.SetValue(IsMonsterKey, value);
        /// <summary>
        /// Unlike IsMonsterForm below, this Try form lets callers tell a missing key apart from a
        /// stored false.
        /// </summary>
        public static bool TryGetMonsterForm(this Hashtable props, out bool isMonsterForm) => props.TryCastValue(IsMonsterFormKey, out isMonsterForm);
        public static bool IsMonsterForm(this Hashtable props) => props.ContainsValue(IsMonsterFormKey, true);
        public static Hashtable SetMonsterForm(this Hashtable props, bool value) => props.SetValue(IsMonsterFormKey, value);
        /// <summary>
        /// Only a Try getter exists for stun, so callers must handle the missing case themselves.
        /// </summary>
        public static bool TryGetStunned(this Hashtable props, out bool value) => props.TryCastValue(IsStunnedPropertyKey, out value);
        public static Hashtable SetStunned(this Hashtable props, bool value) => props.SetValue(IsStunnedPropertyKey, value);
    
        public static bool TryGetGameRating(this Hashtable props, out int value) => props.TryCastValue(GameRatingPropertyKey, out value);
        public static Hashtable SetGameRating(this Hashtable props, int value) => props.SetValue(GameRatingPropertyKey, value);


        public static bool AreTasksAssigned(this Hashtable props) => props.ContainsValue(AreTasksAssignedPropertyKey, true);
        public static Hashtable SetTasksAssigned(this Hashtable props, bool value) => props.SetValue(AreTasksAssignedPropertyKey, value);
        /// <summary>
        /// TryGetMuted separates "not set" from "false", while IsMuted treats both as not muted.
        /// </summary>
        public static bool TryGetMuted(this Hashtable props, out bool value) => props.TryCastValue(IsMutedPropertyKey, out value);
        public static bool IsMuted(this Hashtable props) => props.ContainsValue(IsMutedPropertyKey, true);
        public static Hashtable SetMuted(this Hashtable props, bool value) => props.SetValue(IsMutedPropertyKey, value);

        public static bool TryGetAge(this Hashtable props, out int age) => props.TryCastValue(AgePropertyKey, out age);
        public static Hashtable SetAge(this Hashtable props, int age) => props.SetValue(AgePropertyKey, age);
        public static bool TryGetMap(this Hashtable props, out SceneType map) => props.TryCastValue(MapPropertyKey, out map);
        public static Hashtable SetMap(this Hashtable props, SceneType map) => props.SetValue(MapPropertyKey, map);
        /// <summary>
        /// Key-presence test over a changed-properties table: a change to mute, death, gate escape
        /// or hatch escape each make it true, regardless of the new value.
        /// </summary>
        public static bool HasVoiceRelatedChanges(this Hashtable props) => props.ContainsKey(IsMutedPropertyKey) || props.ContainsKey(IsDeadPropertyKey) || props.ContainsKey(IsGateEscapedPropertyKey) || props.ContainsKey(IsHatchEscapedPropertyKey);
        public static bool IsPingChanges(this Hashtable props) => props.ContainsKey(PingPropertyKey);
        public static Hashtable SetPing(this Hashtable props, int value) => props.SetValue(PingPropertyKey, value);
        /// <summary>
        /// A missing or uncastable ping yields 99999, so a player with no reported ping compares as
        /// having a very high ping instead of zero.
        /// </summary>
        public static int GetPing(this Hashtable props) => !props.TryCastValue(PingPropertyKey, out int value) ? 99999 : value;
        public static Hashtable SetAfk(this Hashtable props, bool isAfk) => props.SetValue(IsAfkPropertyKey, isAfk);
        public static bool IsAfk(this Hashtable props) => props.ContainsValue(IsAfkPropertyKey, true);
        public static Hashtable SetExecution(this Hashtable props, bool value) => props.SetValue(ExecutionPropertyKey, value);
        public static bool IsExecuted(this Hashtable props) => props.ContainsValue(ExecutionPropertyKey, true);
        /// <summary>
        /// The out value is set to null first because the &amp;&amp; short-circuits: when no id is
        /// stored, TryGetFirst never runs and would otherwise leave the out parameter unassigned.
        /// The result is true only if an active player has the stored ActorNumber.
        /// </summary>
        public static bool TryGetExecutioner(this Hashtable props, out Player executioner)
        {
            executioner = null;
            return props.TryGetExecutionerId(out int executionerId) && PhotonNetworkExtension.ActivePlayers.TryGetFirst(x => x.ActorNumber == executionerId, out executioner);
        }
        /// <summary>
        /// The executioner is dereferenced for its ActorNumber, so a null Player is not accepted
        /// here.
        /// </summary>
        public static Hashtable SetExecutioner(this Hashtable props, Player executioner) => props.SetValue(ExecutionerIdPropertyKey, executioner.ActorNumber);
        private static bool TryGetExecutionerId(this Hashtable props, out int executionerId) => props.TryCastValue(ExecutionerIdPropertyKey, out executionerId);
        #endregion

        /// <summary>
        /// Combines a typed lookup with object.Equals, so a missing key, a value of another type,
        /// or a different value all give false. For example, ContainsValue(IsDeadPropertyKey, true)
        /// is false when IsDead holds false.
        /// </summary>
        public static bool ContainsValue<T>(this Hashtable props, string key, T expectedValue)
        {
            return props.TryCastValue(key, out T value) && Equals(value, expectedValue);
        }

        /// <summary>
        /// Overwrites any existing entry through the indexer and returns the same table, which
        /// allows chaining such as new Hashtable().SetDead(true).SetAttacker(attacker).
        /// </summary>
        private static Hashtable SetValue<T>(this Hashtable props, string key, T value)
        {
            props[key] = value;
            return props;
        }

        /// <summary>
        /// Formats each entry as "name: value" using the room key names, combines the pieces with
        /// ToString(", ") and wraps them in braces, for example "{ MaxPlayers: 8, RoundCount: 3 }".
        /// </summary>
        public static string ToRoomPropsString(this Hashtable props)
        {
            return "{ " + props.Select(pair => $"{ToRoomKeyString(pair.Key)}: {ToValueString(pair.Key, pair.Value)}").ToString(", ") + " }";
        }

        /// <summary>
        /// Same layout as ToRoomPropsString but names keys with the player mapping; both share
        /// ToValueString for the values.
        /// </summary>
        public static string ToPlayerPropsString(this Hashtable props)
        {
            return "{ " + props.Select(pair => $"{ToPlayerKeyString(pair.Key)}: {ToValueString(pair.Key, pair.Value)}").ToString(", ") + " }";
        }

        /// <summary>
        /// Byte keys 245 to 255 are printed as Photon's room property names, other byte values fall
        /// back to their number, string keys are printed as they are, and any other key type uses
        /// its ToString.
        /// </summary>
        public static string ToRoomKeyString(this object key)
        {
            return key switch
            {
                byte code => code switch
                {
                    255 => "MaxPlayers",
                    254 => "IsVisible",
                    253 => "IsOpen",
                    252 => "PlayerCount",
                    251 => "Removed",
                    250 => "PropsListedInLobby",

                    249 => "CleanupCacheOnLeave",
                    248 => "MasterClientId",
                    247 => "ExpectedUsers",
                    246 => "PlayerTtl",
                    245 => "EmptyRoomTtl",

                    _ => key.ToString()
                },
                string customProp => customProp,
                _ => key.ToString()
            };
        }

        /// <summary>
        /// Only three byte keys are named here: 255 (byte.MaxValue) as NickName, 254 as IsInactive
        /// and 253 as UserId. Everything else falls back to ToString or the raw string key.
        /// </summary>
        public static string ToPlayerKeyString(this object key)
        {
            return key switch
            {
                byte code => code switch
                {
                    byte.MaxValue => nameof(Player.NickName),
                    254 => nameof(Player.IsInactive),
                    253 => nameof(Player.UserId),

                    _ => key.ToString()
                },
                string customProp => customProp,
                _ => key.ToString()
            };
        }

        /// <summary>
        /// Keys that hold enums are unboxed to their enum type so the value prints by name. That
        /// unboxing requires the stored object to be exactly that enum type. Room and player keys
        /// share this one switch, and other values use string interpolation, which prints null as
        /// an empty string.
        /// </summary>
        public static string ToValueString(this object key, object value)
        {
            return key switch
            {
                ModePropertyKey => ((GameMode)value).ToString(),
                StatusPropertyKey => ((PlayerStatus)value).ToString(),
                GamePhasePropertyKey => ((GamePhase)value).ToString(),
                FinishReasonPropertyKey => ((FinishReason)value).ToString(),
                IsKickedPropertyKey => ((KickReason)value).ToString(),
                MonsterSkinPropertyKey => ((MonsterType)value).ToString(),
                MapPropertyKey => ((SceneType)value).ToString(),
                _ => $"{value}"
            };
        }
    }
}
