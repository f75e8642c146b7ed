// The start: does the Unity player's part. It sets the paths, runs the [RuntimeInitializeOnLoadMethod] methods, creates what
// the launch scene held and runs frames; it also carries out the typed commands. The host program and the tests both use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class GameRunner
    {
        /// <summary>
        /// When this is true, Frame sleeps to hold about 60 frames a second, measured from when
        /// this runner was constructed.
        /// </summary>
        public bool Paced { get; set; }
        public bool Quit { get; private set; }
        /// <summary>
        /// The clock starts when the runner is constructed. Pacing compares it with m_Frames, the
        /// count of frames run so far.
        /// </summary>
        readonly System.Diagnostics.Stopwatch m_Clock = System.Diagnostics.Stopwatch.StartNew();
        long m_Frames;

        public static string FindRoot()
        {
            // Searches the working folder and each folder above it first, then the folders above
            // the assembly's base directory. The first folder that holds Game.sln wins.
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return dir.FullName;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return dir.FullName;
            // Built elsewhere (--artifacts-path): the repository this assembly was built from.
            foreach (var a in typeof(GameRunner).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false).Cast<System.Reflection.AssemblyMetadataAttribute>())
                if (a.Key == "RepoRoot" && File.Exists(Path.Combine(a.Value, "Game.sln"))) return Path.GetFullPath(a.Value);
            throw new DirectoryNotFoundException("Game.sln not found above the current folder");
        }

        public void Start(string dataPath, string persistentDataPath)
        {
            EngineHost.Init(dataPath, persistentDataPath);
            // The assemblies to scan are this one plus any loaded assembly named Game. Load pulls
            // in Game if it is not loaded yet, and Distinct removes the copy when it already was.
            var game = new[] { typeof(GameRunner).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game"));
            game = game.Append(System.Reflection.Assembly.Load("Game")).Distinct();
            EngineHost.RunInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            // The scene objects are created between the two initializer passes, so AfterSceneLoad
            // initializers can find them.
            LaunchScene.Create();
            EngineHost.RunInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public void Frame()
        {
            EngineHost.RunFrame();
            m_Frames++;
            if (!Paced) return;
            // Worked example: frame 60 is due at 1000 ms. If the clock reads 950, the runner
            // sleeps 50 ms. A runner that is behind does not sleep, so later frames run back to
            // back until it catches up.
            long due = m_Frames * 1000 / 60 - m_Clock.ElapsedMilliseconds;
            if (due > 0) System.Threading.Thread.Sleep((int)due);
        }

        /// <summary>
        /// Stops early once Quit is set. After each frame, an engine quit request is turned into
        /// Stop.
        /// </summary>
        public void Frames(int n) { for (int i = 0; i < n && !Quit; i++) { Frame(); if (EngineHost.QuitRequested) Stop(); } }

        public void Stop()
        {
            // Stop can be called any number of times, but EngineHost.Quit runs only once.
            if (Quit) return;
            Quit = true;
            EngineHost.Quit();
        }

        // Carries out one typed command; returns what it prints.
        public string Execute(string line)
        {
            // Extra blanks collapse, so "click  Row  A" looks up "Row A".
            var a = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            switch (a[0])
            {
                // Without a count, "wait" runs one frame. A count that is not a number makes
                // int.Parse throw to the caller.
                case "wait": Frames(a.Length > 1 ? int.Parse(a[1]) : 1); return "";
                case "click": return Click(string.Join(" ", a.Skip(1)));
                // A tap is a pointer path with the same start and end and one step.
                case "tap": Pointer(F(a[1]), F(a[2]), F(a[1]), F(a[2]), 1); return "";
                // A swipe uses 10 steps unless a sixth word gives the count.
                case "swipe": Pointer(F(a[1]), F(a[2]), F(a[3]), F(a[4]), a.Length > 5 ? int.Parse(a[5]) : 10); return "";
                case "key":
                    var f = new Input.Frame();
                    // The key name is matched case-insensitively, so "key escape" gives
                    // KeyCode.Escape. Two frames run after the key is queued.
                    f.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                    Input.Queue(f);
                    Frames(2);
                    return "";
                case "screen": return Screen();
                case "quit": Stop(); return "";
                default: return "unknown command: " + a[0] + "\n";
            }
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same whatever the system locale.
        /// </summary>
        static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>
        /// Queues steps + 2 input frames: Began at the start, one frame per interpolated step, then
        /// Ended at the end point. It then runs steps + 3 engine frames. For a swipe with 10 steps,
        /// the first Moved frame is 10% of the way and the last is at the end point.
        /// </summary>
        void Pointer(float x1, float y1, float x2, float y2, int steps)
        {
            Input.Queue(new Input.Frame { pointer = true, phase = TouchPhase.Began, position = new Vector2(x1, y1) });
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), (float)i / steps);
                // Stationary is used only on the last step, and only when start and end are equal,
                // as with a tap.
                Input.Queue(new Input.Frame { pointer = true, phase = i == steps && x1 == x2 && y1 == y2 ? TouchPhase.Stationary : TouchPhase.Moved, position = p });
            }
            Input.Queue(new Input.Frame { pointer = true, phase = TouchPhase.Ended, position = new Vector2(x2, y2) });
            Frames(steps + 3);
        }

        // The open forms: the active root objects that hold a Canvas, the last opened first.
        public static List<GameObject> Forms()
        {
            var forms = EngineHost.SceneRoots().Where(r => r.activeInHierarchy && r.GetComponent<Canvas>() != null).ToList();
            forms.Reverse();
            // OrderByDescending is stable, so forms with equal sorting order keep the reversed
            // root order. For example, roots A and B, both at order 0, come out as B, A.
            return forms.OrderByDescending(f => f.GetComponent<Canvas>().sortingOrder).ToList();
        }

        // The first active node named NAME in the open forms, the last opened first. "NAME | TEXT" takes the first such
        // node that shows TEXT in itself or below it (rows cloned from one template share their name).
        public static GameObject FindNode(string name)
        {
            string text = null;
            int bar = name.IndexOf(" | ", StringComparison.Ordinal);
            // For example, "Row | Level 3" looks for a node named "Row" that shows exactly "Level
            // 3".
            if (bar >= 0) { text = name.Substring(bar + 3); name = name.Substring(0, bar); }
            foreach (var form in Forms())
            {
                var hit = Find(form.transform, name, text);
                if (hit != null) return hit;
            }
            return null;
        }
        static GameObject Find(Transform t, string name, string text)
        {
            // An inactive node ends the search of its whole subtree. Each node is checked before
            // its children, depth first.
            if (!t.gameObject.activeInHierarchy) return null;
            // GetComponentsInChildren without includeInactive sees only active Text components.
            if (t.name == name && (text == null || t.GetComponentsInChildren<Text>().Any(x => x.text == text))) return t.gameObject;
            for (int i = 0; i < t.childCount; i++) { var hit = Find(t.GetChild(i), name, text); if (hit != null) return hit; }
            return null;
        }

        string Click(string name)
        {
            var go = FindNode(name);
            if (go == null) return "click: no active node named " + name + "\n";
            // With a null camera, the node's world position is taken as its screen point.
            var data = new PointerEventData(EventSystem.current) { position = RectTransformUtility.WorldToScreenPoint(null, go.transform.position) };
            // Down, up and click go out in that order. ExecuteHierarchy sends each event to the
            // nearest handler in the node or its ancestors. Two frames then run.
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            Frames(2);
            return "";
        }

        public static bool Clickable(GameObject go)
        {
            // Finds the object that would receive a click, which is the node or its nearest
            // ancestor with a handler. The node counts as clickable when that object has no
            // Selectable, or its Selectable is interactable.
            var handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (handler == null) return false;
            var sel = handler.GetComponent<Selectable>();
            return sel == null || sel.IsInteractable();
        }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var form in Forms())
            {
                // Each form starts with a "== name" line, and its active children follow, two
                // spaces deeper per level.
                sb.Append("== ").Append(form.name).Append('\n');
                Print(form.transform, 1, sb);
            }
            return sb.ToString();
        }
        static void Print(Transform t, int depth, StringBuilder sb)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                // This checks activeSelf, and skipping here also skips the node's whole subtree.
                if (!c.gameObject.activeSelf) continue;
                sb.Append(' ', depth * 2).Append(c.name);
                var text = c.GetComponent<Text>();
                // Newlines in the text are escaped so each node stays on one line, as in: btnOk
                // "OK" (click).
                if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                var toggle = c.GetComponent<Toggle>();
                if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
                // "(click)" is added only when the node itself has a click handler and Clickable
                // accepts it.
                if (c.GetComponent<IPointerClickHandler>() != null && Clickable(c.gameObject)) sb.Append(" (click)");
                sb.Append('\n');
                Print(c, depth + 1, sb);
            }
        }
    }
}
