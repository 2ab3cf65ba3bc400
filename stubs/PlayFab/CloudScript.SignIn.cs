// Stand-in for the title's CloudScript functions of the sign-in path (plain stand-in): preloadGameData
// gathers from the same store what the client's caches would each read on their own.
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    /// <summary>
    /// Registers preloadGameData, which answers one call with a title section and a player section
    /// against the same account, filling each from stored values and from the named functions that
    /// Section runs one after another.
    /// </summary>
    internal static class CloudScriptSignIn
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            CloudScript.Add("preloadGameData", (account, _) => new Dictionary<string, object>
            {
                ["title"] = Section(account, new()
                {
                    ["ads_config"] = TitleData("ads_config"),
                    ["game_event_handler_config"] = TitleData("game_event_handler_config"),
                    ["remote_config"] = TitleData("remote_config"),
                    ["matchmaking_config"] = TitleData("matchmaking_config"),
                    ["catalog"] = PlayFabStore.Title.Catalog,
                    ["levels"] = new Function("getLevels"),
                    ["seasons"] = new Function("getSeasonCursors"),
                    ["chests"] = new Function("getChestsConfigs"),
                    ["skills"] = new Function("getSkillsConfig")
                }),
                ["player"] = Section(account, new()
                {
                    ["catalog"] = new Function("getCatalogItems"),
                    ["inventory"] = new GetUserInventoryResult { Inventory = account.Inventory, VirtualCurrency = account.Currencies },
                    ["premium"] = new Function("getPremiumMembership"),
                    ["humanSkin"] = new Function("getCurrentSkin"),
                    ["monsterSkin"] = new Function("getCurrentMonster"),
                    ["referrer"] = ReadOnlyData(account, "referrer"),
                    ["flag"] = new Function("getFlag"),
                    ["promos"] = new Function("getPromoRewards"),
                    ["chests"] = new Function("pullChestsState"),
                    ["statistics"] = new[] { "XP_SEASON", "JETON", "human_human_kill_count" }.ToDictionary(name => name, account.Statistics.GetValueOrDefault),
                    ["player_skills"] = ReadOnlyData(account, "player_skills")
                })
            });
        }

        private sealed record Function(string Name);

        /// <summary>
        /// A value is kept as it is; a function name is answered by that function, and left out when the title has none.
        /// </summary>
        private static Dictionary<string, object> Section(Account account, Dictionary<string, object> entries)
        {
            var section = new Dictionary<string, object>();
            foreach (var pair in entries)
            {
                if (pair.Value is not Function function)
                {
                    section[pair.Key] = pair.Value;
                }
                else if (CloudScript.TryRun(function.Name, account, null, out var result))
                {
                    section[pair.Key] = result;
                }
            }
            return section;
        }

        private static object TitleData(string key) => ParsedOrNull(PlayFabStore.Title.TitleData.GetValueOrDefault(key));

        private static object ReadOnlyData(Account account, string key) => ParsedOrNull(account.ReadOnlyData.GetValueOrDefault(key));

        private static object ParsedOrNull(string json) => json == null ? null : PlayFabSimpleJson.DeserializeObject<object>(json);
    }
}
