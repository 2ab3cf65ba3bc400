// Stand-in for UnityEngine.ScriptableObject (plain stand-in: data assets created in code, with
// Unity's defaults for their serialized fields).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> All = new();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => CreateInstance(type, true);

        internal static ScriptableObject CreateInstance(Type type, bool fill)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            All.Add(asset);
            if (fill)
            {
                // Unlike Unity, which leaves object reference fields of a new asset null, Fill
                // gives them placeholder objects.
                SerializedFields.Fill(asset, null, 0);
                FrameLoop.CallMessage(asset, "Awake", null);
                FrameLoop.CallMessage(asset, "OnEnable", null);
            }
            return asset;
        }
    }
}
