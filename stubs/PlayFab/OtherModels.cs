// Stand-in for PlayFab.DataModels and PlayFab.CloudScriptModels (entity file and function shapes): a plain stand-in.
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.DataModels
{
    public class EntityKey { public string Id; public string Type; }

    public class InitiateFileUploadMetadata { public string FileName; public string UploadUrl; }

    public class InitiateFileUploadsRequest : PlayFabRequestCommon { public EntityKey Entity; public List<string> FileNames; }

    public class InitiateFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public int ProfileVersion;
        public List<InitiateFileUploadMetadata> UploadDetails;
    }

    public class FinalizeFileUploadsRequest : PlayFabRequestCommon { public EntityKey Entity; public List<string> FileNames; }
    public class FinalizeFileUploadsResponse : PlayFabResultCommon { public EntityKey Entity; public int ProfileVersion; }

    public class AbortFileUploadsRequest : PlayFabRequestCommon { public EntityKey Entity; public List<string> FileNames; }
    public class AbortFileUploadsResponse : PlayFabResultCommon { public EntityKey Entity; public int ProfileVersion; }
}

namespace PlayFab.CloudScriptModels
{
    public class ScriptExecutionError { public string Error; public string Message; public string StackTrace; }

    /// <summary>
    /// Unlike the PlayFab SDK class, this stub has no execution-time or result-size fields, only
    /// the error, name and result.
    /// </summary>
    public class ExecuteFunctionResult : PlayFabResultCommon
    {
        public ScriptExecutionError Error;
        public string FunctionName;
        public object FunctionResult;
    }
}
