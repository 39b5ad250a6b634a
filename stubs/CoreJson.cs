// Stand-in for Unity's JsonUtility: public and [SerializeField] fields of plain objects, structs, lists and arrays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T));

        static IEnumerable<FieldInfo> Fields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized);

        static JsonNode Write(object value)
        {
            switch (value)
            {
                // A null field is written as JSON null here, while Unity writes a null string as
                // an empty string and a null serializable class as an object of its default field
                // values.
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt32(e));
                case IConvertible c when value.GetType().IsPrimitive: return JsonValue.Create(c.ToDouble(null));
                case IList list:
                    var array = new JsonArray();
                    foreach (var item in list) array.Add(Write(item));
                    return array;
            }
            // Any other type is written field by field, without Unity's rule that a nested plain
            // class must carry [Serializable].
            var obj = new JsonObject();
            foreach (var f in Fields(value.GetType())) obj[f.Name] = Write(f.GetValue(value));
            return obj;
        }

        static object Read(JsonNode node, Type type)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type);
            if (type.IsArray)
            {
                var items = node.AsArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in node.AsArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            object result = Activator.CreateInstance(type, true);
            var fields = node.AsObject();
            foreach (var f in Fields(type))
                if (fields.TryGetPropertyValue(f.Name, out var field)) f.SetValue(result, Read(field, f.FieldType));
            return result;
        }
    }
}
