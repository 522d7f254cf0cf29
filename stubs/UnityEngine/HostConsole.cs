// Stand-in for the Unity engine's player input and screen: a console that reads typed commands,
// one a line, and prints the active objects (see README and `help`).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine {
    public static class HostConsole {
        const string Help =
            "click PATH                         press a button, switch a toggle on, or click an object\n" +
            "call PATH Component.Method [ARG…]  call a method (ARG: number, bool, \"string\", null or a PATH)\n" +
            "set PATH Component.member VALUE    set a field or property\n" +
            "trigger PATH OTHERPATH enter|exit  OnTriggerEnter/Exit on PATH with OTHERPATH's Collider\n" +
            "key KEYCODE                        a key released this frame\n" +
            "scroll DELTA                       the mouse wheel for one frame\n" +
            "wait SECONDS                       let the game run\n" +
            "show [PATH]                        the active objects with their texts and values\n" +
            "help                               this list\n" +
            "quit                               leave\n" +
            "PATH is /Root/Child/... by names (quote it if it has spaces); Name[N] is the N-th active one.";

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                 BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool quit;

        class CommandError : Exception {
            public CommandError(string message) : base(message) { }
        }

        struct Token {
            public string text;
            public bool quoted;
        }

        static void Print(string line) { Debug.Out.WriteLine(line); }

        public static void Run(TextReader input) {
            quit = false;
            string line;
            while (!quit && (line = input.ReadLine()) != null) Execute(line);
        }

        public static void Execute(string line) {
            List<Token> args = Tokenize(line);
            if (args.Count == 0 || args[0].text.StartsWith("#")) return;
            string command = args[0].text.ToLowerInvariant();
            try {
                Run(command, args.Skip(1).ToList());
            } catch (CommandError e) {
                Print("Error: " + e.Message);
                return;
            } catch (Exception e) {
                Print("Error: " + Describe(e is TargetInvocationException ? e.InnerException : e));
            }
            // Deferred work (destroys, Start, coroutines) happens in the frame after the command.
            if (command == "wait" || command == "show" || command == "help" || command == "quit") return;
            try {
                Engine.Step();
            } catch (Exception e) {
                Print("Error: " + Describe(e));
            }
        }

        // The exception and the game's frames, without the console's reflection frames.
        static string Describe(Exception e) {
            string[] lines = e.ToString().Split('\n');
            return string.Join("\n", lines.TakeWhile(l => !l.Contains("System.Reflection.") && !l.Contains("UnityEngine.HostConsole.")));
        }

        static void Run(string command, List<Token> args) {
            switch (command) {
                case "click": Need(args, 1, 1, "click PATH"); Click(Active(Find(args[0].text))); break;
                case "call": Need(args, 2, int.MaxValue, "call PATH Component.Method [ARG…]"); Call(Find(args[0].text), args[1].text, args.Skip(2).ToList()); break;
                case "set": Need(args, 3, 3, "set PATH Component.member VALUE"); SetMember(Find(args[0].text), args[1].text, args[2]); break;
                case "trigger": Need(args, 3, 3, "trigger PATH OTHERPATH enter|exit"); Trigger(args); break;
                case "key": {
                    Need(args, 1, 1, "key KEYCODE");
                    KeyCode key;
                    if (!Enum.TryParse(args[0].text, true, out key)) throw new CommandError("unknown key " + args[0].text);
                    Input.SetKeyUp(key);
                    break;
                }
                case "scroll": Need(args, 1, 1, "scroll DELTA"); Input.SetScroll(Number(args[0].text)); break;
                case "wait": Need(args, 1, 1, "wait SECONDS"); Engine.Advance(Number(args[0].text)); break;
                case "show": Need(args, 0, 1, "show [PATH]"); Show(args.Count == 0 ? null : Active(Find(args[0].text))); break;
                case "help": Print(Help); break;
                case "quit": quit = true; break;
                default: throw new CommandError("unknown command " + command + " (type help)");
            }
        }

        static void Need(List<Token> args, int min, int max, string usage) {
            if (args.Count < min || args.Count > max) throw new CommandError("usage: " + usage);
        }

        static float Number(string s) {
            float f;
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) throw new CommandError("not a number: " + s);
            return f;
        }

        static List<Token> Tokenize(string line) {
            var tokens = new List<Token>();
            int i = 0;
            while (true) {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length) return tokens;
                var sb = new StringBuilder();
                bool quoted = line[i] == '"';
                if (quoted) {
                    for (i++; i < line.Length && line[i] != '"'; i++) {
                        if (line[i] == '\\' && i + 1 < line.Length) i++;
                        sb.Append(line[i]);
                    }
                    i++;
                } else {
                    for (; i < line.Length && !char.IsWhiteSpace(line[i]); i++) sb.Append(line[i]);
                }
                tokens.Add(new Token { text = sb.ToString(), quoted = quoted });
            }
        }

        // PATH lookup: scene roots (DontDestroyOnLoad ones too), then children by name; among several
        // matches the first active one wins. "Name[N]" picks the N-th active child of that name.
        public static GameObject FindPath(string path) {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            var found = new List<GameObject>();
            Match(SceneManager.GetRootObjects().Where(g => g != null).Select(g => g.transform).ToList(), parts, 0, found);
            return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
        }

        static void Match(List<Transform> level, string[] parts, int i, List<GameObject> found) {
            string name = parts[i];
            List<Transform> same = level.Where(t => t != null && t.name == name).ToList();
            var m = Regex.Match(name, @"^(.*)\[(\d+)\]$");
            if (same.Count == 0 && m.Success) {
                int n = int.Parse(m.Groups[2].Value);
                List<Transform> active = level.Where(t => t != null && t.name == m.Groups[1].Value && t.gameObject.activeInHierarchy).ToList();
                same = n < active.Count ? new List<Transform> { active[n] } : new List<Transform>();
            }
            foreach (Transform t in same) {
                if (i == parts.Length - 1) found.Add(t.gameObject);
                else Match(Children(t), parts, i + 1, found);
            }
        }

        static List<Transform> Children(Transform t) {
            var list = new List<Transform>();
            for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i));
            return list;
        }

        static GameObject Find(string path) {
            GameObject go = FindPath(path);
            if (go == null) throw new CommandError("no object at " + path);
            return go;
        }

        static GameObject Active(GameObject go) {
            if (!go.activeInHierarchy) throw new CommandError(go.name + " is not active");
            return go;
        }

        static List<Component> Components(GameObject go) { return go.GetComponents<Component>().Where(c => c != null).ToList(); }

        static void Click(GameObject go) {
            foreach (Component c in Components(go)) {
                var button = c as Button;
                if (button != null) {
                    if (!button.isActiveAndEnabled || !button.interactable) throw new CommandError(go.name + " is not interactable");
                    button.onClick.Invoke();
                    return;
                }
                var toggle = c as Toggle;
                if (toggle != null) {
                    if (!toggle.isActiveAndEnabled || !toggle.interactable) throw new CommandError(go.name + " is not interactable");
                    toggle.isOn = true;
                    return;
                }
            }
            var handler = Components(go).OfType<IPointerClickHandler>().FirstOrDefault();
            if (handler == null) throw new CommandError("nothing to click on " + go.name);
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        // "Type.member": a component of that type (or a subclass) on the object.
        static Component ComponentOf(GameObject go, string spec, out string member) {
            int dot = spec.LastIndexOf('.');
            if (dot <= 0 || dot == spec.Length - 1) throw new CommandError("expected Component.member, got " + spec);
            string typeName = spec.Substring(0, dot);
            member = spec.Substring(dot + 1);
            foreach (Component c in Components(go)) {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == typeName || t.FullName == typeName) return c;
            }
            throw new CommandError("no " + typeName + " on " + go.name);
        }

        static void Call(GameObject go, string spec, List<Token> args) {
            string name;
            Component c = ComponentOf(go, spec, out name);
            var methods = new List<MethodInfo>();
            for (Type t = c.GetType(); t != null; t = t.BaseType) methods.AddRange(t.GetMethods(All).Where(m => m.Name == name));
            // Overloads taking strings last, so that "5" goes to an int overload first.
            foreach (MethodInfo method in methods.OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string)))) {
                ParameterInfo[] ps = method.GetParameters();
                if (method.IsGenericMethodDefinition || args.Count > ps.Length || args.Count < ps.Count(p => !p.IsOptional)) continue;
                var values = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++) {
                    if (i < args.Count) ok = TryConvert(args[i], ps[i].ParameterType, out values[i]);
                    else values[i] = ps[i].DefaultValue;
                }
                if (!ok) continue;
                object result = method.Invoke(method.IsStatic ? null : c, values);
                if (method.ReturnType != typeof(void)) Print("-> " + Describe(result));
                return;
            }
            throw new CommandError("no method " + spec + " taking " + string.Join(", ", args.Select(a => a.text)));
        }

        static void SetMember(GameObject go, string spec, Token value) {
            string name;
            Component c = ComponentOf(go, spec, out name);
            for (Type t = c.GetType(); t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, All);
                PropertyInfo p = f == null ? t.GetProperty(name, All) : null;
                if (f == null && (p == null || !p.CanWrite)) continue;
                object v;
                Type type = f != null ? f.FieldType : p.PropertyType;
                if (!TryConvert(value, type, out v)) throw new CommandError("cannot make a " + type.Name + " of " + value.text);
                if (f != null) f.SetValue(f.IsStatic ? null : c, v);
                else p.SetValue(c, v);
                return;
            }
            throw new CommandError("no settable member " + spec);
        }

        static bool TryConvert(Token token, Type type, out object value) {
            value = null;
            string s = token.text;
            Type inner = Nullable.GetUnderlyingType(type);
            if (!token.quoted && s == "null") return !type.IsValueType || inner != null;
            if (inner != null) type = inner;
            try {
                if (type == typeof(string) || type == typeof(object)) value = s;
                else if (type.IsEnum) value = Enum.Parse(type, s, true);
                else if (type.IsPrimitive || type == typeof(decimal)) value = token.quoted ? null : Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                else if (type == typeof(GameObject)) value = FindPath(s);
                else if (typeof(Component).IsAssignableFrom(type)) {
                    GameObject go = FindPath(s);
                    value = go == null ? null : Components(go).FirstOrDefault(type.IsInstanceOfType);
                } else if (typeof(Object).IsAssignableFrom(type)) {
                    Object asset = Resources.Load(s);
                    value = type.IsInstanceOfType(asset) ? asset : null;
                }
            } catch (FormatException) {
                return false;
            } catch (ArgumentException) {
                return false;
            } catch (OverflowException) {
                return false;
            }
            return value != null;
        }

        static void Trigger(List<Token> args) {
            GameObject target = Active(Find(args[0].text));
            GameObject other = Find(args[1].text);
            Collider collider = Components(other).OfType<Collider>().FirstOrDefault();
            if (collider == null) throw new CommandError("no Collider on " + other.name);
            string what = args[2].text.ToLowerInvariant();
            if (what != "enter" && what != "exit") throw new CommandError("usage: trigger PATH OTHERPATH enter|exit");
            target.SendMessage(what == "enter" ? "OnTriggerEnter" : "OnTriggerExit", collider);
        }

        static void Show(GameObject go) {
            if (go != null) ShowTree(go.transform, 0);
            else foreach (GameObject root in SceneManager.GetRootObjects())
                if (root != null && root.activeInHierarchy) ShowTree(root.transform, 0);
        }

        static void ShowTree(Transform t, int depth) {
            var sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
            foreach (Component c in Components(t.gameObject)) {
                if (c is Text) sb.Append(" [Text ").Append(Quote(((Text)c).text)).Append(']');
                else if (c is Slider) sb.Append(" [Slider ").Append(Describe(((Slider)c).value)).Append(']');
                else if (c is Toggle) sb.Append(" [Toggle ").Append(((Toggle)c).isOn ? "on" : "off").Append(']');
                else if (c is Button) sb.Append(((Button)c).interactable ? " [Button]" : " [Button disabled]");
                else if (c is TextMesh && !string.IsNullOrEmpty(((TextMesh)c).text)) sb.Append(" [TextMesh ").Append(Quote(((TextMesh)c).text)).Append(']');
            }
            Print(sb.ToString());
            foreach (Transform child in Children(t))
                if (child != null && child.gameObject.activeSelf) ShowTree(child, depth + 1);
        }

        static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }

        static string Describe(object o) {
            if (o is float) return ((float)o).ToString("0.###", CultureInfo.InvariantCulture);
            if (o is double) return ((double)o).ToString("0.###", CultureInfo.InvariantCulture);
            if (o is bool) return (bool)o ? "true" : "false";
            if (o is Object) return (Object)o == null ? "null" : o.ToString();
            return o == null ? "null" : Convert.ToString(o, CultureInfo.InvariantCulture);
        }
    }
}
