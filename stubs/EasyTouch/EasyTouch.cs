// Stand-in for HedgehogTeam.EasyTouch.EasyTouch (EasyTouch plug-in): turns Input touches, or the mouse, into its static touch events each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void TouchDownHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);

        static TouchStartHandler s_TouchStart;
        static TouchDownHandler s_TouchDown;
        static TouchUpHandler s_TouchUp;
        static EasyTouch s_Instance;

        public static event TouchStartHandler On_TouchStart { add { Driver(); s_TouchStart += value; } remove { s_TouchStart -= value; } }
        public static event TouchDownHandler On_TouchDown { add { Driver(); s_TouchDown += value; } remove { s_TouchDown -= value; } }
        public static event TouchUpHandler On_TouchUp { add { Driver(); s_TouchUp += value; } remove { s_TouchUp -= value; } }

        public static EasyTouch instance { get { return Driver(); } }

        public List<ECamera> touchCameras = new List<ECamera>();

        // Fingers now down, by finger id; the mouse is finger -1 and is read only while no touch is down.
        [NonSerialized] readonly Dictionary<int, Gesture> m_Fingers = new Dictionary<int, Gesture>();
        [NonSerialized] readonly List<int> m_Seen = new List<int>();

        public static void AddCamera(Camera cam, bool guiCam = false)
        {
            var list = Driver().touchCameras;
            if (list.Find(c => c.camera == cam) == null) list.Add(new ECamera(cam, guiCam));
        }

        static EasyTouch Driver()
        {
            if (s_Instance == null)
            {
                var go = new GameObject("EasyTouch");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<EasyTouch>();
            }
            return s_Instance;
        }

        void Update()
        {
            m_Seen.Clear();
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.GetTouch(i);
                    m_Seen.Add(t.fingerId);
                    Track(t.fingerId, t.position, t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
                }
            }
            else if (Input.GetMouseButton(0) || m_Fingers.ContainsKey(-1))
            {
                m_Seen.Add(-1);
                Track(-1, Input.mousePosition, Input.GetMouseButton(0));
            }
            // A finger that vanished without an Ended phase is lifted where it was last seen.
            foreach (var id in new List<int>(m_Fingers.Keys))
                if (!m_Seen.Contains(id)) Track(id, m_Fingers[id].position, false);
        }

        void Track(int id, Vector2 position, bool down)
        {
            Gesture g;
            bool known = m_Fingers.TryGetValue(id, out g);
            if (!known)
            {
                if (!down) return;
                g = new Gesture(this, position);
                m_Fingers[id] = g;
                s_TouchStart?.Invoke(g);
            }
            g.position = position;
            if (down) s_TouchDown?.Invoke(g);
            else
            {
                m_Fingers.Remove(id);
                s_TouchUp?.Invoke(g);
            }
        }

        internal GameObject Pick(Vector2 screenPos)
        {
            if (touchCameras.Count == 0 && Camera.main != null) touchCameras.Add(new ECamera(Camera.main, false));
            foreach (var ec in touchCameras)
            {
                if (ec.guiCamera || ec.camera == null || !ec.camera.isActiveAndEnabled) continue;
                RaycastHit hit;
                // Only 3D colliders on every layer are hit in this stub, while EasyTouch also
                // applies its pickable layer mask and can pick 2D colliders.
                if (Physics.Raycast(ec.camera.ScreenPointToRay(screenPos), out hit, float.MaxValue)) return hit.collider.gameObject;
            }
            return null;
        }
    }

    [Serializable]
    public class ECamera
    {
        public Camera camera;
        public bool guiCamera;
        public ECamera(Camera cam, bool gui) { camera = cam; guiCamera = gui; }
    }
}
