// Stand-in for the Unity engine's JsonUtility (UnityEngine), for running the game's scripts without Unity.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // The fields Unity serializes (Serialization.Fields), nested objects, arrays and lists; enums as
    // numbers; no nulls written (an empty string, list or object instead). References to engine
    // objects are left out.
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            StringBuilder json = new StringBuilder();
            WriteObject(json, obj, prettyPrint ? 0 : -1);
            return json.ToString();
        }

        public static T FromJson<T>(string json)
        {
            // A null or empty string makes JsonDocument.Parse throw in this stub; Unity's FromJson
            // returns null for such input instead of throwing.
            using (JsonDocument document = JsonDocument.Parse(json))
                return (T)ReadObject(document.RootElement, Serialization.NewInstance(typeof(T)));
        }

        // indent is -1 when not pretty-printing.
        static void WriteObject(StringBuilder json, object obj, int indent)
        {
            ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnBeforeSerialize();
            json.Append('{');
            bool first = true;
            int inner = indent < 0 ? -1 : indent + 1;
            foreach (FieldInfo f in Serialization.Fields(obj.GetType()))
            {
                if (IsObjectReference(f.FieldType))
                    continue;
                if (!first)
                    json.Append(',');
                first = false;
                NewLine(json, inner);
                WriteString(json, f.Name);
                json.Append(indent >= 0 ? ": " : ":");
                WriteValue(json, f.GetValue(obj), f.FieldType, inner);
            }
            if (!first)
                NewLine(json, indent);
            json.Append('}');
        }

        static bool IsObjectReference(Type t)
        {
            Type element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : t;
            return typeof(Object).IsAssignableFrom(element);
        }

        static void NewLine(StringBuilder json, int indent)
        {
            if (indent >= 0)
                json.Append('\n').Append(' ', indent * 4);
        }

        static void WriteValue(StringBuilder json, object value, Type t, int indent)
        {
            // Float fields are written in their shortest round-trip form, so 1f comes out as 1;
            // Unity's JsonUtility writes it as 1.0, so output compared as text can differ.
            if (t == typeof(string))
                WriteString(json, (string)value ?? "");
            else if (t == typeof(bool))
                json.Append((bool)value ? "true" : "false");
            else if (t.IsEnum || t == typeof(char))
                json.Append(Convert.ToInt64(value));
            else if (t == typeof(float))
                json.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (t.IsPrimitive)
                json.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                json.Append('[');
                int inner = indent < 0 ? -1 : indent + 1;
                IList list = (IList)value;
                for (int i = 0; list != null && i < list.Count; i++)
                {
                    if (i > 0)
                        json.Append(',');
                    NewLine(json, inner);
                    WriteValue(json, list[i], element, inner);
                }
                if (list != null && list.Count > 0)
                    NewLine(json, indent);
                json.Append(']');
            }
            else
                WriteObject(json, value ?? Serialization.NewInstance(t), indent);
        }

        static void WriteString(StringBuilder json, string s)
        {
            json.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\')
                    json.Append('\\').Append(c);
                else if (c == '\n')
                    json.Append("\\n");
                else if (c == '\r')
                    json.Append("\\r");
                else if (c == '\t')
                    json.Append("\\t");
                else if (c < ' ')
                    json.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    json.Append(c);
            }
            json.Append('"');
        }

        // Fields missing from the JSON keep their values.
        static object ReadObject(JsonElement element, object obj)
        {
            foreach (FieldInfo f in Serialization.Fields(obj.GetType()))
            {
                JsonElement value;
                if (!IsObjectReference(f.FieldType) && element.TryGetProperty(f.Name, out value))
                    f.SetValue(obj, ReadValue(value, f.FieldType));
            }
            ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
            return obj;
        }

        static object ReadValue(JsonElement value, Type t)
        {
            if (value.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string))
                return value.GetString();
            if (t == typeof(bool))
                return value.GetBoolean();
            if (t.IsEnum)
                return Enum.ToObject(t, value.GetInt64());
            if (t == typeof(char))
                return (char)value.GetInt32();
            if (t == typeof(float) || t == typeof(double))
                return Convert.ChangeType(value.GetDouble(), t);
            if (t.IsPrimitive)
                return Convert.ChangeType(value.GetInt64(), t);
            if (value.ValueKind == JsonValueKind.Array)
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(element, value.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    if (t.IsArray)
                        list[i++] = ReadValue(item, element);
                    else
                        list.Add(ReadValue(item, element));
                }
                return list;
            }
            return ReadObject(value, Serialization.NewInstance(t));
        }
    }
}
