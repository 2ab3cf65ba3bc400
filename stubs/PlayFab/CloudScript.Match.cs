// Stand-in for the title's CloudScript functions of a match (plain stand-in): the match's events, its rewards and its leaderboard.
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    internal static class CloudScriptMatch
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            CloudScript.Add("handleGameEvents", (account, args) => ((IEnumerable<object>)args).Select(e => Handle(account, (IDictionary<string, object>)e)).ToList());
            CloudScript.Add("getMatchLeaderboard", (account, _) => Match(account).Values.ToList());
            CloudScript.Add("getLastMatchReward", (account, _) => account.ScriptData.TryGetValue("LastMatchReward", out var reward) ? reward : null);
        }

        /// <summary>
        /// Answers one event: the reward the title's table gives the player for it (its type with "player_" read as
        /// "human_" or "monster_"), added to the player's row and balance; a match's start opens the rows, its finish
        /// keeps the reward for the end screen.
        /// </summary>
        private static object Handle(Account account, IDictionary<string, object> e)
        {
            var type = e["type"] as string;
            var args = e.TryGetValue("args", out var a) ? a as IDictionary<string, object> : null;
            var rows = Match(account);
            switch (type)
            {
                case "match_start":
                    rows.Clear();
                    account.ScriptData["MatchMode"] = args["gameMode"];
                    account.ScriptData["MatchXp"] = Xp(account);
                    foreach (IDictionary<string, object> c in (IEnumerable<object>)args["characters"])
                    {
                        rows[(string)c["characterId"]] = new Dictionary<string, object>
                        {
                            ["playerId"] = c["characterId"], ["nickName"] = Get(c, "characterNickName"), ["level"] = Get(c, "characterLevel"), ["flag"] = Get(c, "characterFlag"),
                            ["xp"] = 0, ["silver"] = 0, ["deathCount"] = 0, ["killCount"] = 0
                        };
                    }
                    return new Dictionary<string, object>();
                case "player_kill":
                    // A bot's or the environment's kill has no killer: the client leaves playerId out, and no one is rewarded.
                    Count(rows, Get(args, "playerId") as string, "killCount", 1);
                    Count(rows, Get(args, "victimId") as string, "deathCount", 1);
                    if (Get(args, "playerId") == null)
                    {
                        return new Dictionary<string, object>();
                    }
                    // The reward is keyed as the client's toast reads it, a human's kill of a human (a deathmatch's players).
                    type = "player_human_kill";
                    break;
                case "match_finish":
                    account.ScriptData["LastMatchReward"] = new Dictionary<string, object>
                    {
                        ["initial"] = new Dictionary<string, object> { ["xp"] = Get(account.ScriptData, "MatchXp") ?? 0 },
                        ["final"] = new Dictionary<string, object> { ["xp"] = Xp(account) },
                        // The chest bar fills with the XP held; a match grants no chest here.
                        ["chest"] = new Dictionary<string, object> { ["xp"] = Xp(account) }
                    };
                    return new Dictionary<string, object>();
            }
            var player = args?.Where(p => p.Key is "playerId" or "characterId").Select(p => p.Value as string).FirstOrDefault() ?? account.PlayFabId;
            var table = Get(PlayFabStore.Title.Functions, "getRewards");
            var mode = Get(table, Get(account.ScriptData, "MatchMode")?.ToString() ?? "Default");
            var reward = Get(mode, type.Replace("player_", "human_")) ?? Get(mode, type.Replace("player_", "monster_"));
            if (player != account.PlayFabId || reward is not IDictionary<string, object> values)
            {
                return new Dictionary<string, object>();
            }
            var xp = System.Convert.ToInt32(Get(values, "xp"));
            var silver = System.Convert.ToInt32(Get(values, "silver"));
            account.Statistics["XP_SEASON"] = Xp(account) + xp;
            account.Currencies["SL"] = account.Currencies.GetValueOrDefault("SL") + silver;
            Count(rows, player, "xp", xp);
            Count(rows, player, "silver", silver);
            return new Dictionary<string, object> { ["data"] = reward };
        }

        private static object Get(object values, string key) => values is IDictionary<string, object> d && key != null && d.TryGetValue(key, out var v) ? v : null;

        private static int Xp(Account account) => account.Statistics.GetValueOrDefault("XP_SEASON");

        private static void Count(Dictionary<string, Dictionary<string, object>> rows, string id, string field, int amount)
        {
            if (id != null && rows.TryGetValue(id, out var row))
            {
                row[field] = System.Convert.ToInt32(row[field]) + amount;
            }
        }

        /// <summary>
        /// The current match's leaderboard rows by character id, kept with the player (in memory only).
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> Match(Account account)
        {
            if (!(account.ScriptData.TryGetValue("MatchRows", out var stored) && stored is Dictionary<string, Dictionary<string, object>> rows))
            {
                account.ScriptData["MatchRows"] = rows = new Dictionary<string, Dictionary<string, object>>();
            }
            return rows;
        }
    }
}
