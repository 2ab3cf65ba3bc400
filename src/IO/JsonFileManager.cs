/*
 * Stores each key as a pretty-printed JSON file under a base folder, using Unity's JsonUtility for
 * conversion. Every path comes from GetPath, so all operations on one key hit the same file.
 * Write, Delete and a successful Restore each dispatch an event on the EventBus after touching
 * disk, so listeners can mirror the change, for example to sync saves elsewhere. TryDecode serves
 * both callers checking bytes and Restore's own validation step.
 */
using System;
using System.IO;
using System.Text;
using ElteVan.Mimicry.IO.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.IO
{
    internal class JsonFileManager : FileManager
    {
        private static readonly Logger Logger = Logger.Create<JsonFileManager>(LogLevel.Trace);
        private const string Extension = ".json";
        
        private readonly string basePath;

        public JsonFileManager(string basePath)
        {
            this.basePath = basePath;
        }

        public override bool Exists(string key)
        {
            return File.Exists(GetPath(key));
        }

        public override bool TryRead<T>(string key, out T content)
        {
            var path = GetPath(key);

            // A missing file yields false and default content; an existing file is parsed without
            // a separate decode check.
            if (File.Exists(path))
            {
                var json = File.ReadAllText(path);
                Logger.Log("read", key, json.ToLogString());
                content = JsonUtility.FromJson<T>(json);
                return true;
            }

            content = default;
            return false;
        }

        public override void Write<T>(string key, T content)
        {
            var json = JsonUtility.ToJson(content, true);
            var path = GetPath(key);
            Logger.Log("write", key, json.ToLogString());
            
            File.WriteAllText(path, json);
            // The event carries the JSON string just written, so listeners get the file's contents
            // without reading the file again.
            EventBus.Dispatch(new FileSaved(key, json));
        }

        public override void Delete(string key)
        {
            var path = GetPath(key);

            if (File.Exists(path))
            {
                Logger.Log("delete", key);
                File.Delete(path);
            }
            
            // Dispatched even when no file existed, so listeners see every delete request.
            EventBus.Dispatch(new FileDeleted(key));
        }

        public override void Restore<T>(string key, byte[] data)
        {
            // The decoded value is discarded. Only bytes that parse as T are written; otherwise
            // nothing is written and no event is dispatched.
            if (TryDecode<T>(data, out _))
            {
                var path = GetPath(key);
                File.WriteAllBytes(path, data);
                Logger.Log("restore", key);
                
                EventBus.Dispatch(new FileRestored(key));
            }
        }

        public override bool TryDecode<T>(byte[] data, out T content)
        {
            // Any exception from UTF-8 conversion or JSON parsing is logged and turned into a
            // false result with default content.
            try
            {
                var json = Encoding.UTF8.GetString(data);
                content = JsonUtility.FromJson<T>(json);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Can't decode content", e);
                content = default;

                return false;
            }
        }

        /// <summary>
        /// Appends the extension to the key under the base folder, for example key "settings"
        /// becomes basePath/settings.json.
        /// </summary>
        private string GetPath(string key)
        {
            return Path.Combine(basePath, key + Extension);
        }
    }
}
