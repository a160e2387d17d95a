// Stand-in for the screen and the hands: reads one command a line and runs the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Console
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        static GameObject s_Hovered;

        /// <summary>Reads commands until quit, the end of the input, or Application.Quit; then the program ends.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                try
                {
                    if (!Execute(line.Trim()))
                        break;
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e).Message);
                }
            }
            Engine.Quit();
        }

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Execute(string line)
        {
            string[] words = Split(line, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "":
                    break;
                case "quit":
                    return false;
                case "frames":
                    Frames(int.Parse(rest));
                    break;
                case "wait":
                    Frames((int)Math.Ceiling(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) / Time.FrameStep - 1e-3));
                    break;
                case "tree":
                    Tree(rest);
                    break;
                case "show":
                    Show(Split(rest, 2));
                    break;
                case "call":
                    Call(rest);
                    break;
                case "click":
                    Click(Find(rest));
                    break;
                case "type":
                {
                    string[] a = Split(rest, 2);
                    TypeInto(Find(a[0]), a.Length > 1 ? a[1] : "");
                    break;
                }
                case "touch":
                case "untouch":
                {
                    string[] a = Split(rest, 2);
                    bool touched = words[0] == "touch" ? Contacts.Touch(Find(a[0]), Find(a[1])) : Contacts.Untouch(Find(a[0]), Find(a[1]));
                    if (!touched)
                        System.Console.WriteLine("! " + (words[0] == "touch" ? "no contact: a collider is disabled or its object inactive" : "they do not touch"));
                    break;
                }
                case "press":
                case "release":
                {
                    string[] a = Split(rest, 2);
                    float value = a.Length > 1 ? float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture) : 1f;
                    if (!(words[0] == "press" ? Controllers.Press(a[0], value) : Controllers.Release(a[0])))
                        System.Console.WriteLine("! " + a[0] + " is already " + (words[0] == "press" ? "pressed" : "released"));
                    break;
                }
                case "add":
                {
                    string[] a = Split(rest, 2);
                    Find(a[0]).AddComponent(FindType(a[1]));
                    break;
                }
                case "set":
                {
                    string[] a = Split(rest, 3);
                    (object c, string field) = Member(Find(a[0]), a[1]);
                    MemberInfo m = Engine.Field(c.GetType(), field) ?? throw new ArgumentException("no field " + field);
                    c.Set(field, Convert(Json(a[2]), (m as FieldInfo)?.FieldType ?? ((PropertyInfo)m).PropertyType));
                    break;
                }
                default:
                    System.Console.WriteLine("! unknown command " + words[0]);
                    break;
            }
            return true;
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
                Engine.Frame();
        }

        // A word, or a "quoted" one; the last part is the rest of the line.
        static string[] Split(string text, int parts)
        {
            var words = new List<string>();
            text = text.Trim();
            while (text.Length > 0 && words.Count < parts - 1)
            {
                int end = text[0] == '"' ? text.IndexOf('"', 1) : text.IndexOf(' ');
                if (end < 0)
                    break;
                words.Add(text[0] == '"' ? text.Substring(1, end - 1) : text.Substring(0, end));
                text = text.Substring(end + 1).Trim();
            }
            words.Add(text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text);
            return words.ToArray();
        }

        static GameObject Find(string path) => Engine.Resolve(path) ?? throw new ArgumentException("no object " + path);

        static Type FindType(string name)
            => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                   .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault(t => t.FullName == name || t.Name == name)
               ?? throw new ArgumentException("no type " + name);

        // A component of the object, or the object itself for GameObject.
        static (object, string) Member(GameObject go, string text)
        {
            int dot = text.LastIndexOf('.');
            Type type = FindType(text.Substring(0, dot));
            object target = type == typeof(GameObject) ? go : go.GetComponent(type);
            return (target ?? throw new ArgumentException("no " + type.Name + " on " + go.name), text.Substring(dot + 1));
        }

        static object Convert(JToken token, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) && token.Type == JTokenType.String)
            {
                if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                    return Resources.Load((string)token, type);
                GameObject go = Find((string)token);
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            return token.ToObject(type);
        }

        // call PATH Component.Method [args] on a scene object, or call Namespace.Type.Method [args] on a static.
        static void Call(string text)
        {
            string[] a = Split(text, 3);
            object target = null;
            Type type;
            string method;
            string args;
            GameObject go = a.Length > 1 && a[1].Contains('.') && !a[1].StartsWith("[") ? Engine.Resolve(a[0]) : null;
            if (go != null)
            {
                (target, method) = Member(go, a[1]);
                type = target.GetType();
                args = a.Length > 2 ? a[2] : "";
            }
            else
            {
                string[] b = Split(text, 2);
                int dot = b[0].LastIndexOf('.');
                type = FindType(b[0].Substring(0, dot));
                method = b[0].Substring(dot + 1);
                args = b.Length > 1 ? b[1] : "";
            }
            JArray values = args.Length == 0 ? new JArray() : JArray.Parse(args);
            // Of the overloads with as many parameters, the first the arguments convert to.
            MethodInfo[] overloads = type.GetMethods(Any).Where(x => x.Name == method && x.GetParameters().Length == values.Count).ToArray();
            MethodInfo m = overloads.FirstOrDefault(x => Converts(values, x.GetParameters())) ?? overloads.FirstOrDefault()
                           ?? throw new MissingMethodException(type.Name, method);
            ParameterInfo[] parameters = m.GetParameters();
            object result = m.Invoke(m.IsStatic ? null : target, values.Select((v, i) => Convert(v, parameters[i].ParameterType)).ToArray());
            if (result is IEnumerator routine && target is MonoBehaviour mb)
                mb.StartCoroutine(routine);
            else if (m.ReturnType != typeof(void))
                System.Console.WriteLine("=> " + Format(result));
        }

        static bool Converts(JArray values, ParameterInfo[] parameters)
        {
            try
            {
                return values.Select((v, i) => Convert(v, parameters[i].ParameterType)).All(v => true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // A JSON value; a bare word, as a last word whose quotes the console took off, is a string.
        static JToken Json(string text)
        {
            try
            {
                return JToken.Parse(text);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return text;
            }
        }

        static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case Object o:
                    return o ? o.name + " (" + o.GetType().Name + ")" : "null";
                case string s:
                    return "\"" + s + "\"";
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
                default:
                    return value.ToString();
            }
        }

        // The pointer moves onto the object (exit and enter), then presses and releases it, as the engine's input module does:
        // down goes up the hierarchy to the first object that handles it, up to that object, click to the first object
        // that handles it if it is still the same after the release. A graphic drawn over the object that covers the screen
        // takes the click instead.
        static void Click(GameObject go)
        {
            // Any active object can be clicked here, whether or not it has a graphic. In Unity,
            // pointer events reach an object only when a raycaster hits a graphic or collider on
            // it or on one of its children.
            if (!go.activeInHierarchy)
                throw new ArgumentException(go.name + " is not active");
            GameObject cover = Cover(go);
            if (cover != null)
            {
                System.Console.WriteLine("! the click lands on " + string.Join("/", Chain(cover).Select(g => g.name).Reverse()) + ", drawn over " + go.name);
                go = cover;
            }
            var data = new PointerEventData();
            Hover(go, data);
            GameObject pressed = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(data)) ?? Handler<IPointerClickHandler>(go);
            GameObject click = Handler<IPointerClickHandler>(go);
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (click != null && Handler<IPointerClickHandler>(go) == click)
                Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
        }

        // The raycast-target graphic that covers the screen on the highest canvas drawn over the object's own canvas, if any.
        static GameObject Cover(GameObject go)
        {
            // Only a raycast-target graphic that spans both screen corners, on a canvas with a
            // higher sorting order, counts as drawn over the object. Unity's EventSystem raycasts
            // at the pointer position, so there a smaller graphic over that point, or one drawn
            // later on the same canvas, would take the click as well.
            Canvas own = RootCanvas(go);
            return Object.FindObjectsOfType<Graphic>()
                .Select(g => (g, canvas: RootCanvas(g.gameObject)))
                .Where(x => x.canvas && x.canvas.isActiveAndEnabled && x.canvas.sortingOrder > (own ? own.sortingOrder : int.MinValue)
                            && x.g.raycastTarget && x.g.isActiveAndEnabled
                            && RectTransformUtility.RectangleContainsScreenPoint(x.g.rectTransform, Vector2.zero)
                            && RectTransformUtility.RectangleContainsScreenPoint(x.g.rectTransform, new Vector2(Screen.width, Screen.height)))
                .OrderByDescending(x => x.canvas.sortingOrder).Select(x => x.g.gameObject).FirstOrDefault();
        }

        // The outermost canvas the object is in.
        static Canvas RootCanvas(GameObject go) => Chain(go).Select(g => g.GetComponent<Canvas>()).LastOrDefault(c => c != null);

        // Exit from the object under the pointer and its parents, enter into the new one and its parents, up to their common parent.
        static void Hover(GameObject go, PointerEventData data)
        {
            if (s_Hovered == go)
                return;
            List<GameObject> exited = Chain(s_Hovered), entered = Chain(go);
            s_Hovered = go;
            foreach (GameObject g in exited.TakeWhile(g => !entered.Contains(g)))
                Send<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            foreach (GameObject g in entered.TakeWhile(g => !exited.Contains(g)))
                Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
        }

        // The object and its parents.
        static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go ? go.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            return chain;
        }

        // The components of an object that receive an event: a Behaviour only while it is active and enabled.
        static T[] Receivers<T>(GameObject go)
            => go == null ? new T[0] : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();

        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Receivers<T>(t.gameObject).Length > 0)
                    return t.gameObject;
            return null;
        }

        // Runs the event on each receiver; an exception is logged and the others still run. Returns the object if any received it.
        static GameObject Send<T>(GameObject go, Action<T> run)
        {
            T[] receivers = Receivers<T>(go);
            foreach (T receiver in receivers)
            {
                try
                {
                    run(receiver);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return receivers.Length > 0 ? go : null;
        }

        // The text is typed into the field, then the edit ends.
        static void TypeInto(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>() ?? throw new ArgumentException("no InputField on " + go.name);
            if (!field.isActiveAndEnabled || !field.interactable)
                throw new ArgumentException(go.name + " is not active and interactable");
            field.text = text;
            field.onEndEdit?.Invoke(field.text);
        }

        static void Tree(string path)
        {
            if (path.Length > 0)
            {
                Print(Find(path), 0);
                return;
            }
            foreach (int scene in Engine.ScenesWithObjects().ToArray())
            {
                System.Console.WriteLine("Scene " + Engine.SceneName(scene));
                foreach (GameObject root in Engine.Roots(scene))
                    Print(root, 1);
            }
        }

        // The name, whether it is active, its components and the text that each shows.
        static void Print(GameObject go, int depth)
        {
            string components = string.Join(", ", go.m_Components.Skip(1).Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "")));
            string texts = string.Concat(go.m_Components.Select(c => c.GetType().GetProperty("text", typeof(string)))
                .Zip(go.m_Components, (p, c) => p == null ? "" : " \"" + p.GetValue(c) + "\""));
            System.Console.WriteLine(new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " (inactive)")
                                     + (components.Length > 0 ? " [" + components + "]" : "") + texts);
            foreach (Transform child in go.transform)
                Print(child.gameObject, depth + 1);
        }

        static void Show(string[] a)
        {
            GameObject go = Find(a[0]);
            if (a.Length < 2 || a[1].Length == 0)
            {
                Print(go, 0);
                System.Console.WriteLine("position " + go.transform.position + " rotation " + go.transform.eulerAngles + " scale " + go.transform.localScale
                                         + " tag " + go.tag + " layer " + go.layer);
                return;
            }
            Component c = go.GetComponent(FindType(a[1])) ?? throw new ArgumentException("no " + a[1] + " on " + go.name);
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    System.Console.WriteLine(f.Name + " = " + Format(f.GetValue(c)));
        }
    }
}
