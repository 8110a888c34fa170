// Stand-in for UnityEngine.SceneManagement: scenes hold no content of their own here; a load completes on
// the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads take effect only when isDone is read on a later frame, unlike Unity, which loads
    /// without polling; unloads apply at once and report done immediately.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null && SceneManager.s_Loaded.Contains(name); } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> s_Loaded = new List<string>();
        static string s_Active;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int frame = Engine.frameCount;
            bool done = false;
            return new AsyncOperation
            {
                m_IsDone = () =>
                {
                    if (!done && Engine.frameCount > frame)
                    {
                        done = true;
                        if (mode == LoadSceneMode.Single) s_Loaded.Clear();
                        if (!s_Loaded.Contains(sceneName)) s_Loaded.Add(sceneName);
                    }
                    return done;
                }
            };
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            s_Loaded.Remove(sceneName);
            if (s_Active == sceneName) s_Active = null;
            return new AsyncOperation();
        }

        public static Scene GetSceneByName(string name) { return new Scene { name = s_Loaded.Contains(name) ? name : null }; }
        public static Scene GetActiveScene() { return new Scene { name = s_Active }; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_Active = scene.name;
            return true;
        }
    }
}
