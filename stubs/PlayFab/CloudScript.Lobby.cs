// Stand-in for the title's CloudScript functions of the lobby (plain stand-in): bot ids the player's rooms use.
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
