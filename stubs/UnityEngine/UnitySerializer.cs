// Stand-in for Unity's serializer: Newtonsoft.Json settings that follow Unity's field rules, with assets written as Resources paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
    public static class UnitySerializer {
        static readonly Resolver resolver = new Resolver();
        static readonly Binder binder = new Binder();
        static readonly AssetConverter converter = new AssetConverter();

        public static JsonSerializerSettings Settings() {
            return new JsonSerializerSettings {
                ContractResolver = resolver,
                SerializationBinder = binder,
                Converters = { converter },
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                Formatting = Formatting.Indented
            };
        }

        // Short type names ("PlayerWagon", "GameObject") resolved across the loaded assemblies, Game and UnityEngine first.
        internal static Type FindType(string name) {
            lock (types) {
                if (types.TryGetValue(name, out Type t)) {
                    return t;
                }
                if (!gameLoaded) {
                    gameLoaded = true;
                    try { Assembly.Load("Game"); } catch (Exception) { }
                }
                t = AppDomain.CurrentDomain.GetAssemblies()
                    .OrderBy(a => a.GetName().Name == "Game" ? 0 : a.GetName().Name == "UnityEngine" ? 1 : 2)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .Where(x => x.FullName == name || x.Name == name)
                    .OrderBy(x => x.FullName == name ? 0 : 1).FirstOrDefault();
                if (t != null) {
                    types[name] = t;
                }
                return t;
            }
        }
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool gameLoaded;

        // Engine-side classes hold no serialized fields of their own.
        static readonly HashSet<Type> engineBases = new HashSet<Type> {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject), typeof(Transform)
        };

        class Resolver : DefaultContractResolver {
            protected override List<MemberInfo> GetSerializableMembers(Type type) {
                var list = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)
                            || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !names.Add(f.Name)) {
                            continue;
                        }
                        list.Add(f);
                    }
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType) {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (objectType.IsValueType) {
                    c.IsReference = false;
                } else if (!objectType.IsAbstract && !objectType.IsInterface) {
                    ConstructorInfo ctor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    // Like Unity, a class without a parameterless constructor is created without running one.
                    c.DefaultCreator = ctor != null ? () => ctor.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(objectType);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }
        }

        class Binder : ISerializationBinder {
            public Type BindToType(string assemblyName, string typeName) {
                Type t = assemblyName != null ? Type.GetType(typeName + ", " + assemblyName) : null;
                return t ?? FindType(typeName) ?? throw new JsonSerializationException("Unknown type " + typeName);
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName) {
                assemblyName = null;
                typeName = serializedType.IsGenericType || serializedType.IsNested ? serializedType.FullName : serializedType.Name;
            }
        }

        // Assets known to Resources are written as their path; other engine objects (scene objects) as null.
        class AssetConverter : JsonConverter {
            public override bool CanConvert(Type objectType) {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
                string path = value is Object o ? Resources.GetPath(o) : null;
                if (path == null) {
                    writer.WriteNull();
                } else {
                    writer.WriteValue(path);
                }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
                if (reader.TokenType == JsonToken.String) {
                    return Resources.Load((string)reader.Value, objectType);
                }
                if (reader.TokenType != JsonToken.Null) {
                    reader.Skip();
                }
                return null;
            }
        }
    }
}
