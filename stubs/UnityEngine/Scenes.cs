// Stands in for the Unity engine: scenes are built by builders that the host registers, by build index or name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> buildIndices = new List<string>();
        private static readonly List<(string name, LoadSceneMode mode, bool unload, AsyncOperation operation)> pending =
            new List<(string, LoadSceneMode, bool, AsyncOperation)>();

        /// <summary>Registers the builder of a scene; with a build index it can also be loaded by number.</summary>
        public static void Register(string name, Action build, int buildIndex = -1)
        {
            builders[name] = build;
            if (buildIndex < 0) return;
            while (buildIndices.Count <= buildIndex) buildIndices.Add(null);
            buildIndices[buildIndex] = name;
        }

        /// <summary>The first scene that is loaded; additive loads don't change it.</summary>
        public static Scene GetActiveScene() => new Scene { name = Engine.scenes.FirstOrDefault()?.name };

        public static void LoadScene(int buildIndex) => LoadScene(buildIndices[buildIndex]);

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(name, mode);

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded");
            var operation = new AsyncOperation();
            pending.Add((name, mode, false, operation));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var operation = new AsyncOperation();
            pending.Add((name, LoadSceneMode.Additive, true, operation));
            return operation;
        }

        /// <summary>Loads and unloads at the start of the next frame; a single load destroys what was loaded.</summary>
        internal static void ProcessPending()
        {
            var operations = pending.ToList();
            pending.Clear();
            foreach (var op in operations)
            {
                if (op.unload || op.mode == LoadSceneMode.Single)
                    foreach (var scene in Engine.scenes.Where(s => !op.unload || s.name == op.name).ToList())
                    {
                        foreach (var root in scene.roots.ToList()) Engine.DestroyNow(root);
                        Engine.scenes.Remove(scene);
                    }
                if (!op.unload)
                {
                    Debug.Log("Scene loaded: " + op.name);
                    var data = new SceneData { name = op.name };
                    Engine.scenes.Add(data);
                    Engine.building = data;
                    try { builders[op.name](); }
                    finally { Engine.building = null; }
                    data.loaded = true;
                    foreach (var root in data.roots.ToList())
                        if (root.activeSelf) Engine.Activate(root);
                }
                op.operation.isDone = true;
            }
        }
    }
}
