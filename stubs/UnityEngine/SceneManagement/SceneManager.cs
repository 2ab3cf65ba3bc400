// Stand-in for UnityEngine.SceneManagement (plain stand-in: a scene is a name; loading runs the
// builder that the host registered for that name, Single mode first destroying what is not
// DontDestroyOnLoad, then raises sceneLoaded).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int handle)
        {
            this.name = name;
            handle_ = handle;
        }

        private readonly int handle_;

        public string name { get; }
        public int handle => handle_;
        public bool isLoaded => handle_ != 0 && SceneManager.Loaded.Contains(this);
        public bool IsValid() => handle_ != 0;
        public int buildIndex => -1;

        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return GameObject.All.Where(go => go.transform.parent == null && go.OwnerScene.handle_ == self.handle_).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle_ == b.handle_;

        public static bool operator !=(Scene a, Scene b) => a.handle_ != b.handle_;

        public override bool Equals(object obj) => obj is Scene other && other.handle_ == handle_;

        public override int GetHashCode() => handle_;
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action<Scene>> Builders = new();
        internal static readonly List<Scene> Loaded = new();
        private static int nextHandle;
        private static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Loaded.Count;

        /// <summary>
        /// Host only: registers the code that builds a scene's objects.
        /// </summary>
        public static void RegisterBuilder(string name, Action<Scene> builder) => Builders[name] = builder;

        public static bool HasBuilder(string name) => Builders.ContainsKey(name);

        /// <summary>
        /// Host and tests only: a scene without a builder fails to load, as a missing one does.
        /// </summary>
        public static void RemoveBuilder(string name) => Builders.Remove(name);

        /// <summary>
        /// Host and tests only: forgets the loaded scenes (after FrameLoop.Reset).
        /// </summary>
        public static void Reset()
        {
            Loaded.Clear();
            active = default;
        }

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Always accepts the scene and returns true in this stub, whereas Unity returns false for
        /// a scene that is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            var previous = active;
            active = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneByName(string name) => Loaded.LastOrDefault(s => s.name == name);

        public static Scene GetSceneAt(int index) => Loaded[index];

        /// <summary>
        /// Loads at once in this stub, while Unity finishes a LoadScene call during the next frame.
        /// </summary>
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

        public static void LoadScene(string name, LoadSceneMode mode) => Load(name, mode);

        /// <summary>
        /// Runs the whole load before returning an already finished operation in this stub, while
        /// Unity's operation completes over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            Load(name, mode);
            operation.progress = 1f;
            operation.isDone = true;
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            Unload(GetSceneByName(name));
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Unload(scene);
            return new AsyncOperation { isDone = true };
        }

        /// <summary>
        /// Loads a scene by running its builder; unknown names throw as the engine refuses them.
        /// </summary>
        public static Scene Load(string name, LoadSceneMode mode)
        {
            if (!Builders.TryGetValue(name, out var builder))
            {
                throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in Loaded.ToArray())
                {
                    Unload(scene);
                }
            }
            var loaded = new Scene(name, ++nextHandle);
            Loaded.Add(loaded);
            var previous = active;
            active = loaded;
            builder(loaded);
            if (mode == LoadSceneMode.Additive && previous.IsValid() && previous.isLoaded)
            {
                active = previous;
            }
            sceneLoaded?.Invoke(loaded, mode);
            return loaded;
        }

        public static void Unload(Scene scene)
        {
            if (!scene.IsValid())
            {
                return;
            }
            foreach (var go in scene.GetRootGameObjects())
            {
                if (!go.DontDestroy)
                {
                    FrameLoop.DestroyNow(go);
                }
            }
            Loaded.Remove(scene);
            if (active == scene)
            {
                active = Loaded.LastOrDefault();
            }
            sceneUnloaded?.Invoke(scene);
        }
    }
}
