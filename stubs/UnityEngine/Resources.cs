// Stand-in for Unity's Resources: reads assets and views from Resources/<path>.json in the output
// folder (formats in shared/design.md) with Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The same path gives the same object each time; a missing file gives null.</summary>
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            // The cache is keyed by path alone, so a later Load of the same path with another type
            // returns the first object unchanged. Unity's Resources.Load(path, type) returns only
            // an object of the type asked for.
            if (cache.TryGetValue(path, out var loaded)) return loaded;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var json = JObject.Parse(File.ReadAllText(file));
            if (typeof(GameObject).IsAssignableFrom(type))
                loaded = BuildView(json);
            else
            {
                var script = (string)json["script"];
                loaded = (Object)Activator.CreateInstance(script != null ? FindType(script) : type, true);
                cache[path] = loaded;
                json.Remove("script");
                Serializer(null).Populate(json.CreateReader(), loaded);
                FillDefaults(loaded);
            }
            loaded.name = Path.GetFileName(path);
            return cache[path] = loaded;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>A class by its full name; UnityEngine and UnityEngine.UI classes by their short name.</summary>
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            try { Assembly.Load("Assembly-CSharp"); } catch (FileNotFoundException) { }
            foreach (var full in new[] { name, "UnityEngine." + name, "UnityEngine.UI." + name })
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if ((found = a.GetType(full)) != null) return types[name] = found;
            throw new TypeLoadException("No class " + name);
        }

        static JsonSerializer Serializer(GameObject view) =>
            JsonSerializer.Create(new JsonSerializerSettings { Converters = { new ReferenceConverter { view = view } } });

        /// <summary>As Unity's serializer does, a missing string is "" and a missing list empty.</summary>
        static void FillDefaults(object obj)
        {
            foreach (var f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var value = f.GetValue(obj);
                if (value == null && f.FieldType == typeof(string)) f.SetValue(obj, "");
                else if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(obj, Activator.CreateInstance(f.FieldType));
                else if (value is IList list && !(value is Array))
                    foreach (var item in list)
                        if (item != null && !(item is Object) && !(item is string)) FillDefaults(item);
            }
        }

        /// <summary>Builds a view's hierarchy, then sets the components' fields, then makes the
        /// copies that "count" asks for.</summary>
        static GameObject BuildView(JObject json)
        {
            var pending = new List<(Component, JObject)>();
            var counted = new List<(GameObject, int)>();
            var root = BuildNode(json, null, pending, counted);
            var serializer = Serializer(root);
            foreach (var (component, data) in pending)
                serializer.Populate(data.CreateReader(), component);
            for (int i = counted.Count - 1; i >= 0; i--)
            {
                var (go, count) = counted[i];
                for (int n = 1; n < count; n++)
                {
                    var copy = Cloner.Clone(go, false);
                    copy.name = go.name;
                    copy.transform.SetParent(go.transform.parent);
                }
            }
            return root;
        }

        static GameObject BuildNode(JObject json, Transform parent, List<(Component, JObject)> pending, List<(GameObject, int)> counted)
        {
            var go = new GameObject((string)json["name"], false);
            go.SetActive((bool?)json["active"] ?? true);
            go.transform.SetParent(parent);
            foreach (JObject data in json["components"] ?? new JArray())
            {
                var type = FindType((string)data["type"]);
                var fields = (JObject)data.DeepClone();
                fields.Remove("type");
                pending.Add((typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type), fields));
            }
            foreach (JObject child in json["children"] ?? new JArray())
                BuildNode(child, go.transform, pending, counted);
            if (json["count"] != null) counted.Add((go, (int)json["count"]));
            return go;
        }

        /// <summary>Reads a reference: a path inside the view for GameObjects and components, a
        /// Resources path for assets, and a list of calls for an event.</summary>
        class ReferenceConverter : JsonConverter
        {
            public GameObject view;
            public override bool CanWrite => false;
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (typeof(UnityEventBase).IsAssignableFrom(type))
                {
                    var e = (UnityEventBase)(existing ?? Activator.CreateInstance(type));
                    foreach (JObject call in token)
                        e.calls.Add(new PersistentCall { target = Find((string)call["target"]).gameObject, method = (string)call["method"], arg = call["arg"] });
                    return e;
                }
                var path = (string)token;
                if (view != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
                {
                    var t = Find(path);
                    return type == typeof(GameObject) ? t.gameObject : t.gameObject.GetComponent(type);
                }
                return Load(path, type);
            }

            Transform Find(string path) =>
                (path == "" ? view.transform : view.transform.Find(path)) ?? throw new JsonException("No object " + path + " in view " + view.name);
        }
    }
}
