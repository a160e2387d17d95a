// Stand-in for JsonFx.Json 1.x: reads and writes JSON through Newtonsoft.Json, giving the CLR shapes JsonFx gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        readonly string m_Json;

        public JsonReader(string input)
        {
            m_Json = input;
        }

        public T Deserialize<T>() => Deserialize<T>(m_Json);

        // Objects come as Dictionary<string, object>, arrays of objects as Dictionary<string, object>[], other arrays as object[],
        // whole numbers as int or long, others as double.
        public static T Deserialize<T>(string value)
        {
            object read = Read(JToken.ReadFrom(new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None }));
            if (read is T typed)
                return typed;
            if (read is Dictionary<string, object> dic && typeof(T) == typeof(Dictionary<string, string>))
                return (T)(object)dic.ToDictionary(p => p.Key, p => p.Value?.ToString());
            return (T)Convert.ChangeType(read, typeof(T));
        }

        static object Read(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Read(p.Value));
                case JTokenType.Array:
                    object[] items = token.Select(Read).ToArray();
                    return items.Length > 0 && items.All(i => i is Dictionary<string, object>)
                        ? items.Cast<Dictionary<string, object>>().ToArray()
                        : items;
                case JTokenType.Integer:
                    long number = (long)token;
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    public class JsonWriter
    {
        readonly StringBuilder m_Output;

        public JsonWriter(StringBuilder output)
        {
            m_Output = output;
        }

        public void Write(object value) => m_Output.Append(JsonConvert.SerializeObject(value));
    }
}
