/*
 * Generic wrapper pairing returned data with a possible script execution error.
 */
using System;
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class Resource<T>
    {
        public T data;
        public ScriptExecutionError error;
    }
}
