// Stand-in for the title's CloudScript (the game's server, not rebuilt): a plain stand-in that answers the
// functions the client calls from the local store; any other function answers as PlayFab answers an unknown one.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    internal static class CloudScript
    {
        private static readonly Dictionary<string, Func<Account, object, object>> functions = new()
        {
            ["getLockToken"] = (_, _) => Guid.NewGuid().ToString("N"),
            // PlayFab's own refusals of a display name outside 3-25 characters.
            ["setDisplayName"] = (account, args) => account.DisplayName = args is string { Length: >= 3 and <= 25 } name ? name
                : throw new PlayFabStoreException(PlayFabErrorCode.InvalidParams, string.IsNullOrEmpty(args as string) ? "The DisplayName field is required."
                    : "The field DisplayName must be a string with a minimum length of 3 and a maximum length of 25."),
            ["deletePlayer"] = (account, _) =>
            {
                PlayFabStore.Delete(account);
                return null;
            }
        };

        /// <summary>
        /// Adds a function; each area's file adds its own from a module initializer.
        /// </summary>
        public static void Add(string name, Func<Account, object, object> function) => functions[name] = function;

        /// <summary>
        /// Reads return the player's stored value or the title's configured one; "setX" stores its argument as X.
        /// </summary>
        private static bool TryStoredOrConfigured(string name, Account account, object args, out object result)
        {
            result = null;
            if (name.StartsWith("set") && name.Length > 3 && PlayFabStore.Title.Functions.ContainsKey("get" + name.Substring(3)))
            {
                account.ScriptData[name.Substring(3)] = args;
                return true;
            }
            if (!name.StartsWith("get") || !PlayFabStore.Title.Functions.TryGetValue(name, out result))
            {
                return false;
            }
            var owner = args is string playerId ? PlayFabStore.FindPlayer(playerId) ?? account : account;
            if (owner.ScriptData.TryGetValue(name.Substring(3), out var stored))
            {
                result = stored;
            }
            return true;
        }

        /// <summary>
        /// Runs a registered function, else answers a stored or configured read; false for an unknown function.
        /// </summary>
        public static bool TryRun(string name, Account account, object args, out object result)
        {
            if (functions.TryGetValue(name, out var function))
            {
                result = function(account, args);
                return true;
            }
            return TryStoredOrConfigured(name, account, args, out result);
        }

        public static ExecuteCloudScriptResult Execute(ExecuteCloudScriptRequest request)
        {
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
            var args = request.FunctionParameter == null ? null
                : PlayFabSimpleJson.DeserializeObject<object>(PlayFabSimpleJson.SerializeObject(request.FunctionParameter));
            bool found;
            try
            {
                found = request.FunctionName != null && TryRun(request.FunctionName, PlayFabStore.Current, args, out result.FunctionResult);
            }
            catch (Exception e)
            {
                // A function that refuses answers as a script error, which the client reads.
                var code = e is PlayFabStoreException refused ? refused.Code.ToString() : "JavascriptException";
                result.Error = new ScriptExecutionError { Error = code, Message = e.Message, StackTrace = "" };
                return result;
            }
            if (!found)
            {
                result.Error = new ScriptExecutionError
                {
                    Error = PlayFabErrorCode.CloudScriptNotFound.ToString(),
                    Message = "No function named " + request.FunctionName + " was found to execute",
                    StackTrace = ""
                };
            }
            return result;
        }
    }
}
