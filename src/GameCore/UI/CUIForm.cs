/*
 * Sets up an opened screen's canvas to draw through the shared UI camera, with a sorting order
 * supplied by the manager and scaling from the design resolution. It raises OnAppear on the
 * screen's first frame, and Close hands the screen back to the manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI
{
    /// <summary>
    /// An open screen: a canvas scaled from the design resolution to the screen, drawn by the UI camera.
    /// </summary>
    public class CUIForm : UGUIForm
    {
        public event Action OnAppear;

        public string formName { get; internal set; }

        internal void Setup(int sortingOrder)
        {
            // Copied here so GetScale works from the same design size that the scaler is given.
            m_referenceResolution = GameSettings.c_resolution;
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            if (scaler == null)
            {
                scaler = gameObject.AddComponent<CanvasScaler>();
            }
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = m_referenceResolution;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Shrink;
            canvas.sortingOrder = sortingOrder;
            canvas.worldCamera = GetCamera();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }

        /// <summary>
        /// Start runs after OpenForm has returned, so subscribers added right after opening still
        /// receive OnAppear.
        /// </summary>
        void Start()
        {
            if (OnAppear != null)
            {
                OnAppear();
            }
        }

        public Camera GetCamera()
        {
            return CSingleton<CUIManager>.Instance.uiCamera;
        }

        public void Close()
        {
            CSingleton<CUIManager>.Instance.CloseForm(this);
        }
    }
}
