// Stand-in for the Unity player's own start-up and frame pump (Unity engine): what the host and tests call to run the game.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static bool QuitRequested { get; internal set; }

        public static void Init(string dataPath, string persistentDataPath, int screenWidth = 720, int screenHeight = 1280)
        {
            Application.dataPath = dataPath.Replace('\\', '/').TrimEnd('/');
            Application.persistentDataPath = persistentDataPath.Replace('\\', '/').TrimEnd('/');
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            Screen.width = screenWidth;
            Screen.height = screenHeight;
            PlayerPrefs.Load();
            Engine.MainThread = Thread.CurrentThread;
            Engine.Context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(Engine.Context);
        }

        // Runs the [RuntimeInitializeOnLoadMethod] methods of the given assemblies for one load type.
        public static void RunInitializers(IEnumerable<Assembly> assemblies, RuntimeInitializeLoadType loadType)
        {
            // These methods run only when the host calls this once for each load type; Unity calls
            // them itself during start-up.
            foreach (var asm in assemblies)
                foreach (var t in asm.GetTypes())
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a != null && a.loadType == loadType) m.Invoke(null, null);
                    }
        }

        public static void RunFrame() { Engine.RunFrame(); }

        public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static IEnumerable<GameObject> SceneRoots() { return Engine.Roots(); }
    }
}
