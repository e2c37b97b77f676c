// Stand-in for Unity's engine: the scene, the frames (Start, Update, coroutines) and, in place of the
// screen, typed input and a text view of what would be shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        static Scene active;

        /// <summary>
        /// Unity's LoadScene loads the named scene's saved objects, taking effect at the next
        /// frame. This stub only empties the scene and drops every coroutine at once.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            roots.Clear();
            Engine.routines.Clear();
            active.name = sceneName;
        }

        public static Scene GetActiveScene() { return active; }

        internal static IEnumerable<GameObject> All(IEnumerable<Transform> from = null)
        {
            foreach (Transform t in (from ?? roots).ToArray())
            {
                yield return t.gameObject;
                foreach (GameObject child in All(t.children)) yield return child;
            }
        }
    }
}

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<IEnumerator> routines = new List<IEnumerator>();
        static readonly Stopwatch clock = Stopwatch.StartNew();

        // The engine's clock, in seconds.
        public static float Time { get { return (float)clock.Elapsed.TotalSeconds; } }

        /// <summary>
        /// Coroutines here belong to no behaviour, so they keep running after the object that
        /// started them is deactivated; Unity stops them then.
        /// </summary>
        internal static Coroutine Start(IEnumerator e)
        {
            if (Step(e)) routines.Add(e);
            return new Coroutine();
        }

        internal static void Stop(IEnumerator e) { routines.Remove(e); }

        static bool Step(IEnumerator e)
        {
            try { return e.MoveNext(); }
            catch (Exception ex) { Debug.LogError(ex); return false; }
        }

        static bool Waiting(object current)
        {
            var www = current as WWW;
            var wait = current as WaitForSeconds;
            // WaitForSeconds runs on the real clock, where Unity uses scaled game time. Any other
            // yielded value, a nested coroutine included, resumes after one frame, where Unity
            // waits for that coroutine to end.
            return www != null ? !www.isDone : wait != null && Time < wait.end;
        }

        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { if (m != null) m.Invoke(b, null); }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
        }

        static List<MonoBehaviour> Active()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneManagement.SceneManager.All())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        // One frame: Start for what is newly active, Update, then the coroutines whose wait is over.
        public static void Frame()
        {
            // Only Start and Update are called; Unity also sends Awake, OnEnable, LateUpdate and
            // other messages.
            foreach (MonoBehaviour b in Active())
                if (!b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in Active())
                if (b.started) Call(b, "Update");
            foreach (IEnumerator e in routines.ToArray())
                if (routines.Contains(e) && !Waiting(e.Current) && !Step(e)) routines.Remove(e);
        }

        // Frames in real time for that long, and on until no coroutine waits on a download or has yet to take it.
        public static void Run(float seconds)
        {
            float end = Time + seconds;
            do { Frame(); Thread.Sleep(5); }
            while (Time < end || routines.Exists(e => e.Current is WWW));
        }

        // The object at that path of names from a root, shown or not.
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = SceneManagement.SceneManager.roots;
            Transform found = null;
            foreach (string name in path.Split('/'))
            {
                found = null;
                foreach (Transform t in level) if (t.gameObject.name == name) { found = t; break; }
                if (found == null) throw new ArgumentException("introuvable : " + path);
                level = found.children;
            }
            return found.gameObject;
        }

        // A player's command: click <path>, toggle <path>, type <path> <text>, pick <path> <index>, wait <seconds>.
        public static void Do(string command)
        {
            string[] w = command.Trim().Split(new[] { ' ' }, 2);
            string arg = w.Length > 1 ? w[1] : "";
            string[] pv = arg.Split(new[] { ' ' }, 2);
            try
            {
                switch (w[0])
                {
                    case "click":
                        var b = Find(arg).GetComponent<Button>();
                        if (b.interactable && b.gameObject.activeInHierarchy) b.onClick.Invoke();
                        break;
                    case "toggle":
                        var t = Find(arg).GetComponent<Toggle>();
                        if (t.gameObject.activeInHierarchy) t.isOn = !t.isOn;
                        break;
                    case "type": Find(pv[0]).GetComponent<InputField>().text = pv.Length > 1 ? pv[1] : ""; break;
                    case "pick": Find(pv[0]).GetComponent<Dropdown>().value = int.Parse(pv[1]); break;
                    case "wait": Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                    default: Console.WriteLine("click|toggle <path>, type <path> <text>, pick <path> <index>, wait <seconds>, quit"); break;
                }
            }
            catch (Exception ex) { Debug.LogError(ex.Message); }
            Run(0.25f);
        }

        // Reads commands until quit, and shows the screen after each.
        public static void Play(TextReader input, TextWriter output)
        {
            Run(0.25f);
            Show(output);
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                Do(line);
                Show(output);
            }
        }

        static void Show(TextWriter output, IEnumerable<Transform> level = null, string path = "")
        {
            if (level == null) output.WriteLine("----");
            foreach (Transform tr in (level ?? SceneManagement.SceneManager.roots).ToArray())
            {
                GameObject go = tr.gameObject;
                if (!go.activeSelf) continue;
                string p = path + go.name;
                foreach (Component c in go.components)
                {
                    if (c is Text) output.WriteLine(p + ": " + ("" + ((Text)c).text).Replace("\n", " / "));
                    if (c is InputField) output.WriteLine(p + " [" + ((InputField)c).text + "]");
                    if (c is Toggle) output.WriteLine(p + (((Toggle)c).isOn ? " [x]" : " [ ]"));
                    if (c is Dropdown) output.WriteLine(p + " <" + string.Join("|", ((Dropdown)c).options.ConvertAll(o => o.text)) + "> " + ((Dropdown)c).value);
                    if (c is Image) output.WriteLine(p + " (image " + (((Image)c).sprite == null ? "none" : ((Image)c).sprite.texture.width + "x" + ((Image)c).sprite.texture.height) + ")");
                    if (c is Button) output.WriteLine(p + (((Button)c).interactable ? " (button)" : " (button, disabled)"));
                }
                Show(output, tr.children, p + "/");
            }
        }
    }
}
