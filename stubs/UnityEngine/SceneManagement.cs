// Stand-in for the Unity engine's scenes (UnityEngine.SceneManagement): a scene is a name and a build
// index, and the host builds its objects when sceneLoaded is raised. Not the engine itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        static readonly List<Scene> loaded = new List<Scene>();
        static Scene active;

        // The scenes' names by build index, as the host's build settings list them.
        public static readonly Dictionary<int, string> ScenesInBuild = new Dictionary<int, string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(int sceneBuildIndex) =>
            Load(new Scene(ScenesInBuild.TryGetValue(sceneBuildIndex, out string name) ? name : "Scene " + sceneBuildIndex, sceneBuildIndex), LoadSceneMode.Single);

        // A scene outside the build list has build index -1.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = -1;
            foreach (KeyValuePair<int, string> scene in ScenesInBuild)
            {
                if (scene.Value == sceneName)
                {
                    index = scene.Key;
                }
            }
            Load(new Scene(sceneName, index), mode);
        }

        // Single: every root object not kept by DontDestroyOnLoad goes, and the scene becomes active.
        static void Load(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Component c in Engine.Components.ToArray())
                {
                    if (c is Transform t && t.parent == null && !t.gameObject.kept)
                    {
                        Engine.DestroyNow(t.gameObject);
                    }
                }
                loaded.Clear();
                active = scene;
            }
            loaded.Add(scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        public static Scene GetSceneByName(string name) => loaded.Find(s => s.name == name);

        public static bool SetActiveScene(Scene scene)
        {
            if (!loaded.Contains(scene))
            {
                return false;
            }
            active = scene;
            return true;
        }

        public static Scene GetActiveScene() => active;

        internal static void Reset()
        {
            loaded.Clear();
            active = default;
            ScenesInBuild.Clear();
            sceneLoaded = null;
        }
    }
}
