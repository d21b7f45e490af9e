/*
 * A text-driven host for the game's UI. Main builds the scene, prints the visible state and then
 * takes one command per line from standard input. Scene.Command turns each command into simulated
 * player input and usually advances one frame. Describe then lists every active object that shows
 * text or a control. Find and Path/Step use the same path syntax, with "[n]" for repeated sibling
 * names, so a path printed by Describe can be typed back into a command. A failing command prints
 * its message after "!" and the session goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: puts the scene's objects and the game's boot object into the scene, runs frames, and reads the
    /// player's commands from standard input, printing the open windows after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // UTF-8 output lets non-ASCII UI text, such as the tables' Chinese strings, reach the
            // console unchanged.
            Console.OutputEncoding = Encoding.UTF8;
            Scene.Load();
            // The state is printed once before any command, so the transcript starts with the
            // first frame's windows.
            Print();
            string line;
            // ReadLine returns null at the end of input, which ends the session.
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and "#" lines are skipped without an echo, a frame or a print, so a
                // script can hold notes.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // Echoing the command puts it in front of the state it produced.
                Console.WriteLine("> " + line);
                if (line == "quit" || Application.isQuitting)
                {
                    break;
                }
                // An exception from one command is reported and the state is still printed, so one
                // bad step does not stop a script.
                try
                {
                    Scene.Command(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Print();
                // Checked again because the command just run may have made the game quit.
                if (Application.isQuitting)
                {
                    break;
                }
            }
        }

        private static void Print()
        {
            Console.Write(Scene.Describe());
        }
    }

    /// <summary>
    /// Unity's part: the scene, the frame loop and the input.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// The scene: the main camera with the map camera (one map unit a pixel) under it, the weather and its camera, an event system and the game's boot
        /// object; then the first frame.
        /// </summary>
        public static void Load()
        {
            // The game and the frame loop are reset before anything is built, so a repeated Load
            // starts from the same state.
            GameMgr.StopGame();
            PlayerLoop.Clear();
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            var mapCamera = new GameObject("Map Camera", typeof(Camera), typeof(MapCameraController));
            // An orthographic size is half the view's height in world units, so 540 gives a view
            // 1080 units tall, which is 1080 pixels at one map unit a pixel.
            mapCamera.GetComponent<Camera>().orthographicSize = 540f;
            // Passing false keeps the map camera's local position, so it sits at the main camera's
            // origin.
            mapCamera.transform.SetParent(camera.transform, false);
            new GameObject("Weather", typeof(WeatherMono));
            new GameObject("WeatherCamera", typeof(Camera));
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("GameStart", typeof(GameStart));
            // One frame runs so the boot object starts before the first Print.
            PlayerLoop.RunFrame();
        }

        public static void Command(string line)
        {
            // The line splits into a verb and everything after it, e.g. "type Path/Name Bob Smith"
            // gives "type" and "Path/Name Bob Smith".
            string[] parts = line.Split(' ', 2);
            string args = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "click":
                    Click(Find(args));
                    break;
                case "type":
                {
                    // The first space ends the path and the rest is the text, spaces included.
                    // "type Path/Name" alone sets the field to empty.
                    int space = args.IndexOf(' ');
                    string text = space < 0 ? "" : args.Substring(space + 1);
                    InputField field = Find(space < 0 ? args : args.Substring(0, space)).GetComponent<InputField>();
                    field.text = text;
                    // onEndEdit is raised by hand so listeners react as if the player had finished
                    // editing.
                    field.onEndEdit.Invoke(text);
                    break;
                }
                case "set":
                {
                    // The last space splits off the value, so the path part may itself contain
                    // spaces.
                    int space = args.LastIndexOf(' ');
                    GameObject target = Find(args.Substring(0, space));
                    float value = float.Parse(args.Substring(space + 1), CultureInfo.InvariantCulture);
                    // A Dropdown takes precedence, and its value is truncated to an index ("set
                    // Path 2.7" selects 2). Otherwise the object's Slider takes the value as
                    // given.
                    Dropdown dropdown = target.GetComponents<Dropdown>().FirstOrDefault();
                    if (dropdown != null)
                    {
                        dropdown.value = (int)value;
                    }
                    else
                    {
                        target.GetComponent<Slider>().value = value;
                    }
                    break;
                }
                case "key":
                    // a key is pressed in one frame and released in the next, before the player's next step
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), args, true));
                    PlayerLoop.RunFrame();
                    break;
                case "wheel":
                    Input.Scroll(float.Parse(args, CultureInfo.InvariantCulture));
                    break;
                case "open":
                    // Opens a window by name through the UI manager, bypassing the buttons that
                    // would normally open it.
                    IxraTor.Utilities.MonoSingleton<IxraTor.Core.UIManager>.Instance.Open(args);
                    break;
                case "mouse":
                {
                    // Takes the form "mouse x y" or "mouse x y click". The click presses the left
                    // button, and the frame shared at the end releases it.
                    string[] xy = args.Split(' ');
                    Input.MoveMouse(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                    if (xy.Length > 2 && xy[2] == "click")
                    {
                        Input.Press(KeyCode.Mouse0);
                    }
                    break;
                }
                case "wait":
                    // "wait" runs the loop itself and returns, so no extra frame is added. "show"
                    // returns without a frame, so Main only prints the state again.
                    PlayerLoop.Run(float.Parse(args, CultureInfo.InvariantCulture));
                    return;
                case "show":
                    return;
                default:
                    throw new ArgumentException("unknown command " + parts[0]);
            }
            // Every other command gets exactly one frame, so its effects are in place before
            // Describe runs.
            PlayerLoop.RunFrame();
        }

        /// <summary>A click as the player makes it: the pointer events of a left click on that object.</summary>
        private static void Click(GameObject target)
        {
            // An inactive object cannot be reached by the player, so clicking it is an error
            // rather than a silent no-op.
            if (!target.activeInHierarchy)
            {
                throw new InvalidOperationException(Path(target.transform) + " is not active");
            }
            // The raycast result names the target, so handlers that read the hit object see the
            // one clicked.
            var data = new PointerEventData(EventSystem.current)
            {
                position = target.transform.position,
                pointerCurrentRaycast = new RaycastResult { gameObject = target }
            };
            // Down, up and click are sent in that order, as in a real left click. ExecuteHierarchy
            // walks up the parents to the first object that handles each event.
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            // A null result means no object from the target upward handles clicks, which is
            // reported.
            if (ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) == null)
            {
                throw new InvalidOperationException(Path(target.transform) + " takes no click");
            }
        }

        /// <summary>An active object by its path from a scene root, or from an open window ("Start_UI/StartPannel/Start").</summary>
        public static GameObject Find(string path)
        {
            // Leading and trailing slashes are ignored. The first step is matched against every
            // active object in every root, by name or by its "[n]" step, so a path can start at a
            // window, e.g. "StartPannel/Start".
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                {
                    if (t.name == parts[0] || Step(t) == parts[0])
                    {
                        Transform found = Child(t, parts, 1);
                        // A match that does not resolve, or resolves to an inactive object, does
                        // not end the search, so a later object with the same first name can still
                        // be found.
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
            }
            throw new ArgumentException("no active object " + path);
        }

        /// <summary>The rest of a path under t; a step "Name[n]" is the n-th child of that name (0 the first), as list items share a name.</summary>
        private static Transform Child(Transform t, string[] parts, int i)
        {
            // A null from an earlier step passes through to the caller, and reaching the end of
            // the parts returns the current transform.
            if (t == null || i == parts.Length)
            {
                return t;
            }
            string name = parts[i];
            int open = name.LastIndexOf('[');
            // A step without a valid "[n]" suffix, or one starting with "[", is looked up as a
            // plain child name.
            if (open <= 0 || !name.EndsWith("]") || !int.TryParse(name.Substring(open + 1, name.Length - open - 2), out int n))
            {
                return Child(t.Find(name), parts, i + 1);
            }
            // "Item[2]" takes the third child named "Item" in sibling order. Too large an n gives
            // null.
            return Child(t.Cast<Transform>().Where(c => c.name == name.Substring(0, open)).Skip(n).FirstOrDefault(), parts, i + 1);
        }

        private static string Path(Transform t)
        {
            // The path is built from the root down, and every step after the root uses Step, so
            // duplicates carry the index that Child expects.
            return t.parent == null ? t.name : Path(t.parent) + "/" + Step(t);
        }

        /// <summary>A path step: the name, and "[n]" as Child counts it where the name stands more than once under the parent.</summary>
        private static string Step(Transform t)
        {
            if (t.parent == null)
            {
                return t.name;
            }
            var same = t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList();
            // The index is added only when the name is shared, e.g. a third sibling "Item" among
            // three gives "Item[2]", and a unique "Title" stays "Title".
            return same.Count > 1 ? t.name + "[" + same.IndexOf(t) + "]" : t.name;
        }

        /// <summary>The open windows: every active object under the UI root that shows a text or a control.</summary>
        public static string Describe()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
            {
                // GetComponentsInChildren without includeInactive lists only active objects, so
                // hidden windows and their contents are left out.
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                {
                    string state = State(t.gameObject);
                    if (state != null)
                    {
                        sb.Append(WindowPath(t)).Append(state).AppendLine();
                    }
                }
            }
            return sb.ToString();
        }

        private static string WindowPath(Transform t)
        {
            string path = Path(t);
            // Everything up to and including the segment after the first "/Layer" is cut off, e.g.
            // "Root/Layer1/Start_UI/StartPannel/Start" becomes "Start_UI/StartPannel/Start". A
            // path with nothing after that segment stays whole.
            int layer = path.IndexOf("/Layer", StringComparison.Ordinal);
            if (layer < 0)
            {
                return path;
            }
            int window = path.IndexOf('/', layer + 1);
            return window < 0 ? path : path.Substring(window + 1);
        }

        private static string State(GameObject go)
        {
            var parts = new StringBuilder();
            // Parts follow component order, so an object with a Text and a Button prints both on
            // one line.
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text text when text.enabled && !string.IsNullOrEmpty(text.text):
                        // Newlines are escaped so each object stays on a single output line.
                        parts.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                        break;
                    case TextMeshProUGUI tmp when tmp.enabled && !string.IsNullOrEmpty(tmp.text):
                        parts.Append(" \"").Append(tmp.text.Replace("\n", "\\n")).Append('"');
                        break;
                    case Button button:
                        parts.Append(button.interactable ? " [button]" : " [button, disabled]");
                        break;
                    case Toggle toggle:
                        parts.Append(toggle.isOn ? " [x]" : " [ ]");
                        break;
                    case Slider slider:
                        // Invariant culture makes the printed number, e.g. "0.5", one that "set"
                        // parses back.
                        parts.Append(" [slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(" of ")
                            .Append(slider.minValue.ToString(CultureInfo.InvariantCulture)).Append("..")
                            .Append(slider.maxValue.ToString(CultureInfo.InvariantCulture)).Append(']');
                        break;
                    case Dropdown dropdown:
                        // Options are listed with their indices, e.g. " [dropdown 1 of 0 Low | 1
                        // High]", and those indices are what "set" takes.
                        parts.Append(" [dropdown ").Append(dropdown.value).Append(" of ")
                            .Append(string.Join(" | ", dropdown.options.Select((o, i) => i + " " + o.text))).Append(']');
                        break;
                    case InputField field:
                        parts.Append(" [input \"").Append(field.text).Append("\"]");
                        break;
                }
            }
            // Null marks an object with nothing to show, so Describe leaves it out.
            return parts.Length == 0 ? null : parts.ToString();
        }
    }
}
