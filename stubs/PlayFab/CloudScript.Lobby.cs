// Stand-in for the title's CloudScript functions of the lobby (plain stand-in): bot ids the player's rooms use, the reports of the player's group.
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    internal static class CloudScriptLobby
    {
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
                Reports(account).Add(new Dictionary<string, object> { ["playerId"] = report["playerId"], ["reporterId"] = account.PlayFabId, ["reason"] = report["reason"] });
                return Group(account);
            });
            CloudScript.Add("getGroupData", (account, _) => Group(account));
        }

        /// <summary>
        /// The group's reports; a session's group starts empty (stored ones from another session are dropped).
        /// </summary>
        private static List<Dictionary<string, object>> Reports(Account account)
        {
            if (account.ScriptData.TryGetValue("GroupReports", out var stored) && stored is List<Dictionary<string, object>> reports)
            {
                return reports;
            }
            reports = new List<Dictionary<string, object>>();
            account.ScriptData["GroupReports"] = reports;
            return reports;
        }

        private static object Group(Account account) => new Dictionary<string, object> { ["reports"] = Reports(account), ["kicks"] = new string[0] };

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
