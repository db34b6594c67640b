// Stand-in for the Unity engine's input and screen: the typed-command console (click, set, key, tap, page, wait, robot, login, logout, screen, quit) the start runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Reads one command a line and runs one frame after each:
    ///   click &lt;path&gt;          pointer down, up and click on the object (bubbling up to the nearest handler, as Unity does)
    ///   set &lt;path&gt; &lt;value&gt;    Toggle on/off, Slider number, InputField text (rest of the line; onEndEdit fires), Dropdown index
    ///   key &lt;KeyCode&gt;         Input.PressKey
    ///   tap &lt;x&gt; &lt;y&gt;          the left mouse button goes down at that screen point (pixels from the bottom left)
    ///   wait &lt;seconds&gt;        EngineLoop.Run
    ///   page &lt;path&gt; &lt;message&gt;  the web page shown by the web view at path sends the app that message
    ///   robot &lt;command&gt;      the robot stand-in acts by itself (Robot.RunCommand)
    ///   login &lt;email&gt; &lt;password&gt;  signs in through the sign-in service stand-in (SignIn.Login)
    ///   logout               logs out as the account page does (SignIn.Logout)
    ///   screen               the active objects under the scene roots, with their texts and values
    ///   quit
    /// A path names objects from a scene root, e.g. UIViewRoot/ViewMenu/Settings (quote it if a
    /// name has spaces); Name[n] is the n-th (from 0) of same-named siblings. Blank lines and
    /// lines starting with # are skipped.
    /// </summary>
    public static class EngineConsole
    {
        public static void Run(TextReader input, TextWriter output)
        {
            while (!EngineLoop.QuitRequested)
            {
                string line = input.ReadLine();
                if (line == null)
                {
                    return;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string command = NextToken(ref line).ToLowerInvariant();
                if (command == "quit")
                {
                    return;
                }
                try
                {
                    Execute(command, line, output);
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                    Debug.LogError(e.ToString());
                }
                output.Flush();
                try
                {
                    EngineLoop.Step();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        private static void Execute(string command, string rest, TextWriter output)
        {
            switch (command)
            {
                case "click":
                    Click(rest, output);
                    break;
                case "set":
                    Set(rest, output);
                    break;
                case "key":
                    if (Enum.TryParse(rest.Trim(), true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key))
                    {
                        Input.PressKey(key);
                    }
                    else
                    {
                        output.WriteLine("unknown key: " + rest.Trim());
                    }
                    break;
                // The sign-in service stand-in: login <email> <password>, logout.
                case "login":
                    ServerStandIn.SignIn.Login(NextToken(ref rest), rest.Trim(), output);
                    break;
                case "logout":
                    ServerStandIn.SignIn.Logout();
                    break;
                case "tap":
                    string[] point = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (point.Length == 2 && float.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        && float.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                    {
                        Input.mousePosition = new Vector3(x, y, 0f);
                        Input.SetMouseButtonDown(0);
                    }
                    else
                    {
                        output.WriteLine("bad point: " + rest.Trim());
                    }
                    break;
                case "page":
                    GameObject view = Resolve(NextToken(ref rest), output);
                    if (view != null)
                    {
                        view.GetComponent<WebViewObject>().SendMessageFromPage(rest.Trim());
                    }
                    break;
                case "wait":
                    if (float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0f)
                    {
                        EngineLoop.Run(seconds);
                    }
                    else
                    {
                        output.WriteLine("bad seconds: " + rest.Trim());
                    }
                    break;
                case "robot":
                    RobotStandIn.Robot.RunCommand(rest, output);
                    break;
                case "screen":
                    foreach (GameObject root in EngineLoop.RootObjects)
                    {
                        PrintTree(root.transform, 0, output);
                    }
                    break;
                default:
                    output.WriteLine("unknown command: " + command);
                    break;
            }
        }

        // ---- click ----

        /// <summary>As Unity's input module: down goes to the nearest handler up the hierarchy; the click goes to that object if it also handles clicks.</summary>
        private static void Click(string rest, TextWriter output)
        {
            GameObject target = Resolve(NextToken(ref rest), output);
            if (target == null)
            {
                return;
            }
            // Unlike Unity's input module, the target comes from the path rather than a raycast,
            // so a covered object still gets the click; no pointer enter or exit, drag or
            // selection change is sent, and position, pressPosition and clickTime are left at
            // their defaults.
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                eligibleForClick = true,
                clickCount = 1
            };
            data.pointerEnter = target;
            data.rawPointerPress = target;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            if (pressed == null)
            {
                output.WriteLine("nothing to click: " + PathOf(target));
                return;
            }
            data.pointerPress = pressed;
            // In Unity, press and release arrive in separate frames; here down, up and click all
            // run inside one command, before the single frame that Run steps afterwards.
            ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            }
        }

        // ---- set ----

        private static void Set(string rest, TextWriter output)
        {
            string path = NextToken(ref rest);
            GameObject target = Resolve(path, output);
            if (target == null)
            {
                return;
            }
            string value = rest.StartsWith(" ") ? rest.Substring(1) : rest;
            foreach (Component c in target.GetComponents<Component>())
            {
                switch (c)
                {
                    case Toggle toggle:
                        if (ParseBool(value, output, out bool on))
                        {
                            toggle.isOn = on;
                        }
                        return;
                    case Slider slider:
                        if (ParseFloat(value, output, out float number))
                        {
                            slider.value = number;
                        }
                        return;
                    case InputField field:
                        field.EnterText(value);
                        return;
                    case Dropdown dropdown:
                        if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
                        {
                            dropdown.value = index;
                        }
                        else
                        {
                            output.WriteLine("not an index: " + value.Trim());
                        }
                        return;
                }
            }
            // A control of the app's own with a public isOn (e.g. an on/off switch).
            foreach (Component c in target.GetComponents<Component>())
            {
                PropertyInfo isOn = c == null ? null : c.GetType().GetProperty("isOn", BindingFlags.Public | BindingFlags.Instance);
                if (isOn != null && isOn.PropertyType == typeof(bool) && isOn.CanWrite)
                {
                    if (ParseBool(value, output, out bool on))
                    {
                        isOn.SetValue(c, on);
                    }
                    return;
                }
            }
            output.WriteLine("nothing to set: " + PathOf(target));
        }

        private static bool ParseBool(string value, TextWriter output, out bool result)
        {
            switch (value.Trim().ToLowerInvariant())
            {
                case "true":
                case "on":
                case "1":
                    result = true;
                    return true;
                case "false":
                case "off":
                case "0":
                    result = false;
                    return true;
            }
            output.WriteLine("not true/false: " + value.Trim());
            result = false;
            return false;
        }

        private static bool ParseFloat(string value, TextWriter output, out float result)
        {
            if (float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return true;
            }
            output.WriteLine("not a number: " + value.Trim());
            return false;
        }

        // ---- paths ----

        /// <summary>
        /// Walks the path's names from the scene roots through existing children (an active one
        /// first when names repeat); never creates anything. Prints why when there is no active match.
        /// </summary>
        private static GameObject Resolve(string path, TextWriter output)
        {
            string[] names = path.Trim('/').Split('/');
            if (path.Trim('/').Length == 0)
            {
                output.WriteLine("no path given");
                return null;
            }
            var candidates = new List<Transform>();
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                candidates.Add(root.transform);
            }
            Transform found = null;
            for (int level = 0; level < names.Length; level++)
            {
                found = null;
                // "Name[n]" picks the n-th (from 0) of the same-named siblings, e.g. cloned templates.
                string name = names[level];
                int index = -1;
                int bracket = name.LastIndexOf('[');
                if (bracket > 0 && name.EndsWith("]") && int.TryParse(name.Substring(bracket + 1, name.Length - bracket - 2), out int n) && n >= 0)
                {
                    index = n;
                    name = name.Substring(0, bracket);
                }
                int seen = 0;
                foreach (Transform t in candidates)
                {
                    if (t == null || t.name != name)
                    {
                        continue;
                    }
                    if (index >= 0)
                    {
                        if (seen++ == index)
                        {
                            found = t;
                        }
                    }
                    else if (found == null || (!found.gameObject.activeSelf && t.gameObject.activeSelf))
                    {
                        found = t;
                    }
                }
                if (found == null)
                {
                    output.WriteLine("not found: " + path);
                    return null;
                }
                candidates.Clear();
                for (int i = 0; i < found.childCount; i++)
                {
                    candidates.Add(found.GetChild(i));
                }
            }
            if (!found.gameObject.activeInHierarchy)
            {
                output.WriteLine("not active: " + path);
                return null;
            }
            return found.gameObject;
        }

        private static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        /// <summary>Takes the first word, or a "quoted" run, off the front of the line.</summary>
        private static string NextToken(ref string line)
        {
            line = line.TrimStart();
            int end;
            string token;
            if (line.StartsWith("\""))
            {
                end = line.IndexOf('"', 1);
                if (end < 0)
                {
                    end = line.Length;
                }
                token = line.Substring(1, end - 1);
                end = Math.Min(end + 1, line.Length);
            }
            else
            {
                end = line.IndexOf(' ');
                if (end < 0)
                {
                    end = line.Length;
                }
                token = line.Substring(0, end);
            }
            line = line.Substring(end);
            return token;
        }

        // ---- screen ----

        private static void PrintTree(Transform t, int depth, TextWriter output)
        {
            if (t == null || !t.gameObject.activeSelf)
            {
                return;
            }
            string state = Describe(t.gameObject);
            output.WriteLine(new string(' ', depth * 2) + t.name + (state.Length > 0 ? ": " + state : string.Empty));
            for (int i = 0; i < t.childCount; i++)
            {
                PrintTree(t.GetChild(i), depth + 1, output);
            }
        }

        /// <summary>The shown state of the object's enabled UI components, e.g. "hello", toggle on, slider 0.5, button.</summary>
        private static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null || (c is Behaviour b && !b.enabled))
                {
                    continue;
                }
                switch (c)
                {
                    case Text text:
                        parts.Add(Quote(text.text));
                        break;
                    case InputField field:
                        parts.Add("input " + Quote(field.text));
                        break;
                    case Toggle toggle:
                        parts.Add("toggle " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? string.Empty : " disabled"));
                        break;
                    case Slider slider:
                        parts.Add("slider " + slider.value.ToString(CultureInfo.InvariantCulture) + (slider.interactable ? string.Empty : " disabled"));
                        break;
                    case Dropdown dropdown:
                        string caption = dropdown.value < dropdown.options.Count ? " " + Quote(dropdown.options[dropdown.value].text) : string.Empty;
                        parts.Add("dropdown " + dropdown.value.ToString(CultureInfo.InvariantCulture) + caption);
                        break;
                    case Button button:
                        parts.Add("button" + (button.interactable ? string.Empty : " disabled"));
                        break;
                    case WebViewObject web:
                        parts.Add("page " + Quote(web.Url) + (web.GetVisibility() ? string.Empty : " hidden"));
                        break;
                    default:
                        PropertyInfo isOn = c.GetType().GetProperty("isOn", BindingFlags.Public | BindingFlags.Instance);
                        if (isOn != null && isOn.PropertyType == typeof(bool) && isOn.CanRead)
                        {
                            parts.Add(c.GetType().Name + " " + ((bool)isOn.GetValue(c) ? "on" : "off"));
                        }
                        break;
                }
            }
            return string.Join(", ", parts);
        }

        private static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char ch in s ?? string.Empty)
            {
                switch (ch)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
