// Stand-in for UnityEngine.Input (Unity engine): keys, mouse and touches that the host sets for each coming frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get { return position; } }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // What the host queued for one coming frame: a pointer (touch 0 and mouse button 0) and keys pressed.
        public sealed class Frame
        {
            public bool pointer;
            public TouchPhase phase;
            public Vector2 position;
            public readonly List<KeyCode> keys = new List<KeyCode>();
        }

        static readonly Queue<Frame> s_Queue = new Queue<Frame>();
        static Frame s_Current = new Frame();
        static Vector2 s_LastPos;
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];

        /// <summary>
        /// Setting multiTouchEnabled or simulateMouseWithTouches does not change the single pointer
        /// that NextFrame turns into at most one touch with finger 0.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Fixed to true here, whereas Unity reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_LastPos; } }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        /// <summary>
        /// Only button 0 is reported here, and buttons 1 and 2 always give false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && GetKey(KeyCode.Mouse0); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && GetKeyDown(KeyCode.Mouse0); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && GetKeyUp(KeyCode.Mouse0); }

        public static void Queue(Frame f) { s_Queue.Enqueue(f); }
        public static int Queued { get { return s_Queue.Count; } }

        internal static void NextFrame()
        {
            var prev = s_Current;
            s_Current = s_Queue.Count > 0 ? s_Queue.Dequeue() : new Frame();
            s_Down.Clear(); s_Up.Clear();
            var held = new HashSet<KeyCode>(s_Current.keys);
            bool pointerHeld = s_Current.pointer && s_Current.phase != TouchPhase.Ended && s_Current.phase != TouchPhase.Canceled;
            if (s_Current.pointer) held.Add(KeyCode.Mouse0);
            foreach (var k in held) if (!s_Held.Contains(k) || (k == KeyCode.Mouse0 && s_Current.phase == TouchPhase.Began)) s_Down.Add(k);
            foreach (var k in s_Held) if (!held.Contains(k)) s_Up.Add(k);
            if (s_Current.pointer && !pointerHeld) { s_Up.Add(KeyCode.Mouse0); held.Remove(KeyCode.Mouse0); }
            s_Held.Clear();
            foreach (var k in held) s_Held.Add(k);
            if (s_Current.pointer)
            {
                // tapCount is always 1 here, whereas Unity counts quick successive taps.
                var t = new Touch { fingerId = 0, position = s_Current.position, phase = s_Current.phase, tapCount = 1, deltaTime = Time.unscaledDeltaTime,
                    deltaPosition = s_Current.phase == TouchPhase.Began ? Vector2.zero : s_Current.position - s_LastPos };
                s_Touches = new[] { t };
                s_LastPos = s_Current.position;
            }
            else s_Touches = new Touch[0];
        }
    }
}
