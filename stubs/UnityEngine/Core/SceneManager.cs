// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are not written; loading one gives an empty scene and raises sceneLoaded.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        /// <summary>
        /// Unity reports the scene asset's real path; this stub makes one from the name.
        /// </summary>
        public string path { get { return m_Name == null ? null : "Assets/Scenes/" + m_Name + ".unity"; } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return m_Name != null; }
        public GameObject[] GetRootGameObjects() { return new List<GameObject>(Engine.Roots()).ToArray(); }
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { m_Name = "LaunchScene" };
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return s_Active; }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
        /// <summary>
        /// Any name loads here, as an empty scene; Unity logs an error and loads nothing for a
        /// scene missing from the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            System.Action load = null;
            load = () =>
            {
                Engine.s_BeforeFrame.Remove(load);
                var old = s_Active;
                var scene = new Scene { m_Name = System.IO.Path.GetFileNameWithoutExtension(sceneName) };
                if (mode == LoadSceneMode.Single)
                {
                    Engine.DestroySceneObjects();
                    sceneUnloaded?.Invoke(old);
                    s_Active = scene;
                    Time.LevelLoaded();
                    activeSceneChanged?.Invoke(old, scene);
                }
                op.SetDone();
                sceneLoaded?.Invoke(scene, mode);
            };
            Engine.s_BeforeFrame.Add(load);
            return op;
        }
    }
}
