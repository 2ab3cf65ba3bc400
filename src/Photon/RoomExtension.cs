/*
 * Extension methods that read and write the room's custom properties through HashtableExtension's
 * TryGet and Set helpers. Getters take RoomInfo so they work both on room-list entries and on the
 * joined Room, which derives from it; phase, finish, game-id and round getters take Room. Setters
 * send a new Hashtable holding only their keys, leaving other properties untouched.
 */
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Utility;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace ElteVan.Mimicry.Photon
{
    /// <summary>
    /// Typed room properties over HashtableExtension; a missing value reads as its default.
    /// The constants are the lobby-visible keys, named as the properties they hold.
    /// </summary>
    public static class RoomExtension
    {
        /// <summary>
        /// The keys are re-exported here so callers need only RoomExtension to name them.
        /// </summary>
        public const string Version = HashtableExtension.VersionPropertyKey;
        public const string MedLevel = HashtableExtension.MedLevelPropertyKey;
        public const string PreferredLanguage = HashtableExtension.PreferredLanguagePropertyKey;
        public const string AgeCategory = HashtableExtension.AgeCategoryPropertyKey;
        public const string Map = HashtableExtension.MapPropertyKey;
        public const string Mode = HashtableExtension.ModePropertyKey;

        public static GameMode GetMode(this RoomInfo room) => room.CustomProperties.TryGetMode(out var mode) ? mode : default;

        public static SceneType GetMap(this RoomInfo room) => room.CustomProperties.TryGetMap(out var map) ? map : default;

        public static SemVer GetVersion(this RoomInfo room)
        {
            // The TryGetVersion result is ignored, so the out value comes back whether or not the
            // key was present.
            room.CustomProperties.TryGetVersion(out var version);
            return version;
        }

        /// <summary>
        /// A room without a version property is checked with whatever GetVersion returns in that
        /// case.
        /// </summary>
        public static bool IsCompatibleVersion(this RoomInfo room) => room.GetVersion().Satisfies(SemVer.compatibleRange);

        public static Utility.Age.AgeCategory GetAgeCategory(this RoomInfo room)
        {
            return room.CustomProperties.TryGetAgeCategory(out var category) ? category : default;
        }

        public static float GetMedLevel(this RoomInfo room) => room.CustomProperties.TryGetMedLevel(out var level) ? level : 0f;

        public static string GetPreferredLanguage(this RoomInfo room)
        {
            return room.CustomProperties.TryGetPreferredLanguage(out var language) ? language : null;
        }

        public static GamePhase GetGamePhase(this Room room) => room.CustomProperties.TryGetGamePhase(out var phase) ? phase : GamePhase.None;

        public static bool IsGamePhase(this Room room, GamePhase phase) => room.CustomProperties.IsGamePhase(phase);

        public static void SetGamePhase(this Room room, GamePhase phase) => room.SetCustomProperties(new Hashtable().SetGamePhase(phase));

        /// <summary>
        /// Ends the round for everyone: the reason and the End phase are set together.
        /// </summary>
        public static void FinishGame(this Room room, FinishReason reason)
        {
            // Both keys go in one Hashtable and one SetCustomProperties call, so the reason and
            // the End phase travel in the same update.
            room.SetCustomProperties(new Hashtable().SetFinishReason(reason).SetGamePhase(GamePhase.End));
        }

        public static FinishReason GetFinishReason(this Room room)
        {
            // Unknown when no reason was set, as before FinishGame is called.
            return room.CustomProperties.TryGetFinishReason(out var reason) ? reason : FinishReason.Unknown;
        }

        public static string GetGameId(this Room room) => room.CustomProperties.TryGetGameId(out var id) ? id : null;

        public static void SetGameId(this Room room, string id) => room.SetCustomProperties(new Hashtable().SetGameId(id));

        public static int GetRoundCount(this Room room) => room.CustomProperties.TryGetRoundCount(out var count) ? count : 0;

        public static void SetMap(this Room room, SceneType map) => room.SetCustomProperties(new Hashtable().SetMap(map));
    }
}
