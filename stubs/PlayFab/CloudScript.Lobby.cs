// Stand-in for the title's CloudScript functions of the lobby (plain stand-in): bot ids the player's rooms use, the reports and kicks of the player's group.
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    internal static class CloudScriptLobby
    {
        private static readonly Dictionary<string, List<Dictionary<string, object>>> groups = new();
        private static int generation = -1;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            CloudScript.Add("createBot", (account, _) =>
            {
                var bots = Bots(account);
                var id = "bot" + (bots.Select(b => int.Parse(b.Substring(3))).DefaultIfEmpty(0).Max() + 1);
                bots.Add(id);
                return id;
            });
            CloudScript.Add("removeBot", (account, args) => Bots(account).Remove(args as string));
            CloudScript.Add("getBots", (account, _) => Bots(account).ToArray());
            CloudScript.Add("reportUser", (account, args) =>
            {
                var report = (IDictionary<string, object>)args;
                Reports().Add(new Dictionary<string, object> { ["playerId"] = report["playerId"], ["reporterId"] = account.PlayFabId, ["reason"] = report["reason"] });
                return Group();
            });
            CloudScript.Add("getGroupData", (_, _) => Group());
        }

        /// <summary>
        /// The reports of the caller's group, the players of its room; groups start empty with the server (data folder).
        /// </summary>
        private static List<Dictionary<string, object>> Reports()
        {
            if (generation != UnityEngine.Application.DataFolderGeneration)
            {
                generation = UnityEngine.Application.DataFolderGeneration;
                groups.Clear();
            }
            var room = global::Photon.Pun.PhotonNetwork.CurrentRoom?.Name ?? "";
            return groups.TryGetValue(room, out var reports) ? reports : groups[room] = new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// The group's reports, and as kicks its players with as many distinct reporters as the title's auto_kick_reporter_count.
        /// </summary>
        private static object Group()
        {
            var reports = Reports();
            var count = int.TryParse(PlayFabStore.Title.TitleData.GetValueOrDefault("auto_kick_reporter_count"), out var value) ? value : int.MaxValue;
            var kicks = reports.GroupBy(report => report["playerId"]).Where(reported => reported.Select(report => report["reporterId"]).Distinct().Count() >= count);
            return new Dictionary<string, object> { ["reports"] = reports, ["kicks"] = kicks.Select(reported => reported.Key).ToArray() };
        }

        private static List<string> Bots(Account account)
        {
            if (account.ScriptData.TryGetValue("Bots", out var stored) && stored is List<string> bots)
            {
                return bots;
            }
            bots = (stored as IEnumerable<object>)?.Select(b => b.ToString()).ToList() ?? new List<string>();
            account.ScriptData["Bots"] = bots;
            return bots;
        }
    }
}
