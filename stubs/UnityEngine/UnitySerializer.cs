// Stand-in for the Unity engine's serializer: Newtonsoft.Json settings that follow its field rules, with assets written as Resources paths.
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
            // References to one object are kept as shared, and subclasses are written with their
            // type name, whereas Unity writes plain serializable classes inline, by value and as
            // the field's declared type, unless the field has [SerializeReference].
            return new JsonSerializerSettings {
                ContractResolver = resolver,
                SerializationBinder = binder,
                Converters = { converter },
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                Formatting = Formatting.Indented
            };
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // Short type names ("PlayerWagon", "GameObject") of the game's and the engine's classes.
        internal static Type FindType(string name) {
            if (!types.TryGetValue(name, out Type t)) {
                types[name] = t = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name is "Game" or "UnityEngine")
                    .SelectMany(a => a.GetTypes()).FirstOrDefault(x => x.Name == name);
            }
            return t;
        }

        class Resolver : DefaultContractResolver {
            protected override List<MemberInfo> GetSerializableMembers(Type type) {
                var list = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (Type t = type; t != null; t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        // Unlike Unity, the field's type is never checked: dictionary fields, and
                        // fields whose class lacks [Serializable], are kept, though Unity skips
                        // both.
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)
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
                return FindType(typeName);
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName) {
                assemblyName = null;
                typeName = serializedType.Name;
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
