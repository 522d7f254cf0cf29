// Stand-in for the Unity engine's player input and screen: a console that reads typed commands,
// one a line, and prints the active objects (see README and `help`).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine {
    public static class HostConsole {
        const string Help =
            "click PATH                         press a button, switch a toggle on, or click an object\n" +
            "call PATH Component.Method [ARG…]  call a public method (ARG: number, bool, \"string\", null, a PATH or an asset path)\n" +
            "set PATH Component.member VALUE    set a public field or property\n" +
            "trigger PATH OTHERPATH enter|exit  OnTriggerEnter/Exit on PATH with OTHERPATH's Collider\n" +
            "key KEYCODE                        a key released this frame\n" +
            "scroll DELTA                       the mouse wheel for one frame\n" +
            "wait SECONDS                       let the game run\n" +
            "show [PATH]                        the active objects with their texts and values\n" +
            "help                               this list\n" +
            "quit                               leave\n" +
            "PATH is /Root/Child/... by names (quote it if it has spaces); Name[N] is the N-th active one.";

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly;
        static readonly object Fail = new object();
        static bool quit;

        class CommandError : Exception {
            public CommandError(string message) : base(message) { }
        }

        readonly record struct Token(string text, bool quoted);

        static void Print(string line) { Debug.Out.WriteLine(line); }

        public static void Run(TextReader input) {
            quit = false;
            for (string line; !quit && (line = input.ReadLine()) != null;) Execute(line);
        }

        public static void Execute(string line) {
            // Words, or "quoted" strings with \ escaping the next character.
            List<Token> args = Regex.Matches(line, @"""((?:\\.|[^""\\])*)""?|\S+").Select(m => m.Groups[1].Success
                ? new Token(Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1"), true) : new Token(m.Value, false)).ToList();
            if (args.Count == 0) return;
            string command = args[0].text.ToLowerInvariant();
            args.RemoveAt(0);
            try {
                Run(command, args);
            } catch (CommandError e) {
                Print("Error: " + e.Message);
                return;
            } catch (Exception e) {
                // The exception and the game's frames, without the console's reflection frames.
                if (e is TargetInvocationException) e = e.InnerException;
                Print("Error: " + string.Join("\n", e.ToString().Split('\n').TakeWhile(l => !l.Contains("System.Reflection.") && !l.Contains("UnityEngine.HostConsole."))));
            }
            // Deferred work (destroys, Start, coroutines) happens in the frame after the command.
            if (!(command is "wait" or "show" or "help" or "quit")) Engine.Step();
        }

        static void Run(string command, List<Token> a) {
            (int min, int max) = command switch {
                "click" or "key" or "scroll" or "wait" => (1, 1),
                "call" => (2, 99),
                "set" or "trigger" => (3, 3),
                "show" => (0, 1),
                "help" or "quit" => (0, 0),
                _ => throw new CommandError("unknown command " + command + " (type help)")
            };
            if (a.Count < min || a.Count > max) throw Usage(command);
            switch (command) {
                case "click": Click(Active(Find(a[0].text))); break;
                case "call": Call(Find(a[0].text), a[1].text, a.Skip(2).ToList()); break;
                case "set": Set(Find(a[0].text), a[1].text, a[2]); break;
                case "trigger": {
                    GameObject target = Active(Find(a[0].text)), other = Find(a[1].text);
                    Collider collider = other.Comps<Collider>().FirstOrDefault() ?? throw new CommandError("no Collider on " + other.name);
                    target.SendMessage(a[2].text.ToLowerInvariant() switch { "enter" => "OnTriggerEnter", "exit" => "OnTriggerExit", _ => throw Usage(command) }, collider);
                    break;
                }
                case "key": Input.SetKeyUp(Enum.TryParse(a[0].text, true, out KeyCode k) ? k : throw new CommandError("unknown key " + a[0].text)); break;
                case "scroll": Input.SetScroll(Number(a[0].text)); break;
                case "wait": Engine.Advance(Number(a[0].text)); break;
                case "show":
                    foreach (GameObject g in a.Count > 0 ? new[] { Active(Find(a[0].text)) } : SceneManager.Roots().Where(r => r.activeInHierarchy)) Show(g.tr, 0);
                    break;
                case "help": Print(Help); break;
                default: quit = true; break;
            }
        }

        static CommandError Usage(string command) {
            string line = Help.Split('\n').First(l => l.StartsWith(command + " "));
            return new CommandError("usage: " + line.Substring(0, line.IndexOf("  ")));
        }

        static float Number(string s) {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : throw new CommandError("not a number: " + s);
        }

        // PATH lookup: scene roots (DontDestroyOnLoad ones too), then children by name; among several
        // matches the first active one wins. "Name[N]" picks the N-th active one of that name.
        public static GameObject FindPath(string path) {
            var found = new List<GameObject>();
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0) Match(SceneManager.Roots().Select(g => g.tr).ToList(), parts, 0, found);
            return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
        }

        static void Match(List<Transform> level, string[] parts, int i, List<GameObject> found) {
            List<Transform> same = level.Where(t => t.name == parts[i]).ToList();
            Match m = Regex.Match(parts[i], @"^(.*)\[(\d+)\]$");
            if (same.Count == 0 && m.Success)
                same = level.Where(t => t.name == m.Groups[1].Value && t.go.activeInHierarchy).Skip(int.Parse(m.Groups[2].Value)).Take(1).ToList();
            foreach (Transform t in same) {
                if (i == parts.Length - 1) found.Add(t.go);
                else Match(t.kids.ToList(), parts, i + 1, found);
            }
        }

        static GameObject Find(string path) { return FindPath(path) ?? throw new CommandError("no object at " + path); }
        static GameObject Active(GameObject go) { return go.activeInHierarchy ? go : throw new CommandError(go.name + " is not active"); }

        static void Click(GameObject go) {
            // Invokes onClick without checking interactable, and only ever switches a Toggle on;
            // Unity's Button ignores clicks when it is not interactable, and a Unity click flips a
            // Toggle's isOn.
            if (go.GetComponent<Button>() is Button b) b.onClick.Invoke();
            else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = true;
            else (go.GetComponent<IPointerClickHandler>() ?? throw new CommandError("nothing to click on " + go.name)).OnPointerClick(new PointerEventData());
        }

        static IEnumerable<Type> Bases(Type t) {
            for (; t != null; t = t.BaseType) yield return t;
        }

        // "Type.member": a component of that type (or a subclass) on the object.
        static Component ComponentOf(GameObject go, string spec, out string member) {
            int dot = spec.LastIndexOf('.');
            if (dot <= 0) throw new CommandError("expected Component.member, got " + spec);
            string type = spec.Substring(0, dot);
            member = spec.Substring(dot + 1);
            return go.Comps<Component>().FirstOrDefault(c => Bases(c.GetType()).Any(t => t.Name == type || t.FullName == type))
                ?? throw new CommandError("no " + type + " on " + go.name);
        }

        static void Call(GameObject go, string spec, List<Token> args) {
            Component c = ComponentOf(go, spec, out string name);
            // Overloads taking strings last, so that "5" goes to an int overload first.
            foreach (MethodInfo m in Bases(c.GetType()).SelectMany(t => t.GetMethods(All)).Where(m => m.Name == name && !m.IsGenericMethodDefinition)
                         .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string)))) {
                ParameterInfo[] ps = m.GetParameters();
                if (args.Count > ps.Length || args.Count < ps.Count(p => !p.IsOptional)) continue;
                object[] values = ps.Select((p, i) => i < args.Count ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                if (values.Any(v => v == Fail)) continue;
                object result = m.Invoke(m.IsStatic ? null : c, values);
                if (m.ReturnType != typeof(void)) Print("-> " + Describe(result));
                return;
            }
            throw new CommandError("no method " + spec + " taking " + string.Join(", ", args.Select(a => a.text)));
        }

        static void Set(GameObject go, string spec, Token value) {
            Component c = ComponentOf(go, spec, out string name);
            foreach (Type t in Bases(c.GetType())) {
                FieldInfo f = t.GetField(name, All);
                PropertyInfo p = f == null ? t.GetProperty(name, All) : null;
                if (f == null && p?.CanWrite != true) continue;
                Type type = f?.FieldType ?? p.PropertyType;
                object v = Value(value, type);
                if (v == Fail) throw new CommandError("cannot make a " + type.Name + " of " + value.text);
                if (f != null) f.SetValue(c, v);
                else p.SetValue(c, v);
                return;
            }
            throw new CommandError("no settable member " + spec);
        }

        // An argument as the parameter's type: null, a number, bool, enum or string, a PATH for a
        // GameObject or a component, an asset path for other engine objects; Fail when it is none.
        static object Value(Token token, Type type) {
            string s = token.text;
            if (!token.quoted && s == "null") return type.IsValueType ? Fail : null;
            try {
                object v = type == typeof(string) ? s
                    : type.IsEnum ? Enum.Parse(type, s, true)
                    : type.IsPrimitive ? (token.quoted ? null : Convert.ChangeType(s, type, CultureInfo.InvariantCulture))
                    : type == typeof(GameObject) ? FindPath(s)
                    : typeof(Component).IsAssignableFrom(type) ? FindPath(s)?.Comps<Component>().FirstOrDefault(type.IsInstanceOfType)
                    : typeof(Object).IsAssignableFrom(type) ? Resources.Load(s, type) : null;
                return v ?? Fail;
            } catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) {
                return Fail;
            }
        }

        // The object with each Text's text, Slider's value and Toggle's state, then its active children.
        static void Show(Transform t, int depth) {
            string line = new string(' ', depth * 2) + t.name;
            foreach (Component c in t.go.Comps<Component>()) {
                line += c switch {
                    Text x => " [Text \"" + x.text.Replace("\n", "\\n") + "\"]",
                    Slider x => " [Slider " + Describe(x.value) + "]",
                    Toggle x => " [Toggle " + (x.isOn ? "on" : "off") + "]",
                    _ => ""
                };
            }
            Print(line);
            foreach (Transform k in t.kids.ToList()) if (k.go.self) Show(k, depth + 1);
        }

        static string Describe(object o) {
            return o switch {
                float f => f.ToString("0.###", CultureInfo.InvariantCulture),
                bool b => b ? "true" : "false",
                Object u when u == null => "null",
                _ => o == null ? "null" : Convert.ToString(o, CultureInfo.InvariantCulture)
            };
        }
    }
}
