// Stand-in for the Unity engine (UnityEngine): plain holders for assets, renderers, the animator and
// audio, Resources filled by the host, and Application. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Material : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Renderer : Component
    {
        public Material material;
        public Bounds bounds;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        string state = "";
        readonly List<string> triggers = new List<string>();

        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// A trigger is only stored here and never changes the state, unlike Unity, where a set
        /// trigger can fire a transition.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip lastOneShot { get; private set; }
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The host registers each asset at its path.
        public static void Add(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object asset) ? asset as T : null;

        internal static void Clear() => assets.Clear();
    }

    public static class Application
    {
        static string dataPath;

        // The host may set it; by default a folder under the user's local data.
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BattleGame");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        /// <summary>
        /// This stub only sends OnApplicationQuit and keeps running, unlike a Unity player, which
        /// then exits.
        /// </summary>
        public static void Quit()
        {
            foreach (Component c in Engine.Components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    Engine.Send(b, "OnApplicationQuit");
                }
            }
        }
    }
}
