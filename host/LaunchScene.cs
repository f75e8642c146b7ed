// What the game's launch scene held, created as the scene would: the main camera, the UILaunch screen with its
// progress bar and text, and the GameObject with GameMain.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class LaunchScene
    {
        public static void Create()
        {
            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            var camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            cam.transform.position = new Vector3(0f, 0f, -10f);

            var launch = new GameObject("UILaunch", typeof(RectTransform));
            launch.SetActive(false);
            launch.AddComponent<Canvas>();
            var text = Node<Text>("txtProgress", launch.transform);
            var slider = Node<Slider>("sldProgress", launch.transform);
            var ui = launch.AddComponent<UILaunch>();
            ui.txtProgress = text;
            ui.sldProgress = slider;
            launch.SetActive(true);

            new GameObject("GameMain").AddComponent<GameCore.GameMain>();
        }

        static T Node<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
