/*
 * Loads a screen prefab synchronously and instantiates it so it survives scene loads. Each screen
 * gets a sorting order of ten times its place in the open list, so a later screen draws above
 * earlier ones, and all screens share one lazily made camera. Closing or destroying a screen drops
 * it from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI
{
    /// <summary>
    /// Opens screens from their loaded prefabs and keeps them in opening order, the last one on top.
    /// </summary>
    public class CUIManager : CSingleton<CUIManager>
    {
        private readonly List<CUIForm> forms = new List<CUIForm>();
        private Camera camera;

        /// <summary>
        /// The camera that draws the screens: orthographic over the screen, so a world point is its screen pixel.
        /// </summary>
        public Camera uiCamera
        {
            get
            {
                if (camera == null)
                {
                    GameObject go = new GameObject("UICamera");
                    Object.DontDestroyOnLoad(go);
                    camera = go.AddComponent<Camera>();
                    camera.orthographic = true;
                    // Half the screen height as the size, with the camera centred on the screen,
                    // makes one world unit one pixel; for example, a 1334 pixel tall screen gives
                    // a size of 667.
                    camera.orthographicSize = Screen.height * 0.5f;
                    camera.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, -1000f);
                    camera.depth = 10;
                }
                return camera;
            }
        }

        public CUIForm OpenForm(string formAssetName, bool useFormPool, bool useCameraRenderMode, bool b3)
        {
            CAsset asset = ABSystem.game.LoadImme(null, enResType.UI, formAssetName);
            if (asset.resPrefab == null)
            {
                return null;
            }
            GameObject go = asset.Instantiate();
            go.name = asset.resPrefab.name;
            Object.DontDestroyOnLoad(go);
            CUIForm form = go.GetComponent<CUIForm>();
            if (form == null)
            {
                form = go.AddComponent<CUIForm>();
            }
            form.formName = formAssetName;
            forms.Add(form);
            // Orders come from the list's count, not a running number: opening A and B gives 10
            // and 20, and after closing A, opening C gives C 20 as well.
            form.Setup(forms.Count * 10);
            return form;
        }

        internal void CloseForm(CUIForm form)
        {
            forms.Remove(form);
            if (form != null)
            {
                Object.Destroy(form.gameObject);
            }
        }

        public void Update()
        {
            // Drops forms whose objects were destroyed elsewhere, since Unity's overloaded ==
            // makes those compare equal to null.
            forms.RemoveAll(f => f == null);
        }

        public void LateUpdate()
        {
        }
    }
}
