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
        };

        public static ExecuteCloudScriptResult Execute(ExecuteCloudScriptRequest request)
        {
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
            if (request.FunctionName == null || !functions.TryGetValue(request.FunctionName, out var function))
            {
                result.Error = new ScriptExecutionError
                {
                    Error = PlayFabErrorCode.CloudScriptNotFound.ToString(),
                    Message = "No function named " + request.FunctionName + " was found to execute",
                    StackTrace = ""
                };
                return result;
            }
            var args = request.FunctionParameter == null ? null
                : PlayFabSimpleJson.DeserializeObject<object>(PlayFabSimpleJson.SerializeObject(request.FunctionParameter));
            result.FunctionResult = function(PlayFabStore.Current, args);
            return result;
        }
    }
}
