// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders a host registers by build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public int buildIndex => handle - 1;
        public string name => SceneManager.names.TryGetValue(buildIndex, out string n) ? n : "";
        public bool isLoaded => SceneManager.loaded.Contains(handle);
        public bool IsValid() => SceneManager.names.ContainsKey(buildIndex);
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static readonly HashSet<int> loaded = new HashSet<int>();
        static int active;

        /// <summary>Registers what a scene holds, as Unity's build settings list the scenes.</summary>
        public static void AddScene(int buildIndex, string name, Action builder)
        {
            names[buildIndex] = name;
            builders[buildIndex] = builder;
        }

        internal static void ResetScenes()
        {
            names.Clear();
            builders.Clear();
            loaded.Clear();
            active = 0;
        }

        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(buildIndex + 1);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.handle;
            Engine.CurrentSceneHandle = scene.handle;
            return true;
        }

        /// <summary>
        /// The scene is built at once in this stub, while Unity's LoadScene completes on the next
        /// frame. An index never passed to AddScene throws KeyNotFoundException here, where Unity
        /// logs an error instead.
        /// </summary>
        public static void LoadScene(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int handle = buildIndex + 1;
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in loaded) Engine.Unload(h);
                loaded.Clear();
            }
            loaded.Add(handle);
            if (mode == LoadSceneMode.Single) active = handle;
            Engine.Build(handle, builders[buildIndex]);
            if (mode == LoadSceneMode.Additive) Engine.CurrentSceneHandle = active;
        }

        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            new AsyncOperation(() => LoadScene(buildIndex, mode)).Begin();
    }
}
