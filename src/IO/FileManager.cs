/*
 * Defines a string-keyed storage contract for serializable values. Default is a JSON
 * implementation rooted in Unity's persistent data folder.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.IO
{
    public abstract class FileManager
    {
        public static readonly FileManager Default = new JsonFileManager(Application.persistentDataPath);
        
        public abstract bool Exists(string key);
        public abstract bool TryRead<T>(string key, out T content);
        public abstract void Write<T>(string key, T content);
        public abstract void Restore<T>(string key, byte[] data);
        public abstract void Delete(string key);
        /// <summary>
        /// Checks raw bytes without touching disk, so Restore can validate data before writing it.
        /// </summary>
        public abstract bool TryDecode<T>(byte[] data, out T content);
    }
}
