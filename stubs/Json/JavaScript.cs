// Stand-in for the old Json.NET API (JavaScriptObject, JavaScriptArray, JavaScriptConvert) that
// no served Newtonsoft.Json version has; it parses with the served Newtonsoft.Json package.
using System.Collections.Generic;
using System.IO;

namespace Newtonsoft.Json
{
    /// <summary>
    /// A JSON object: a string-keyed dictionary.
    /// </summary>
    public class JavaScriptObject : Dictionary<string, object>
    {
    }

    /// <summary>
    /// A JSON array: a list.
    /// </summary>
    public class JavaScriptArray : List<object>
    {
    }

    public static class JavaScriptConvert
    {
        /// <summary>
        /// Objects become JavaScriptObject, arrays JavaScriptArray, whole numbers boxed long and
        /// strings string.
        /// </summary>
        public static object DeserializeObject(string value)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(value));
            reader.DateParseHandling = DateParseHandling.None;
            reader.Read();
            return ReadValue(reader);
        }

        static object ReadValue(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    JavaScriptObject o = new JavaScriptObject();
                    while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                    {
                        string name = (string)reader.Value;
                        reader.Read();
                        o[name] = ReadValue(reader);
                    }
                    return o;
                case JsonToken.StartArray:
                    JavaScriptArray a = new JavaScriptArray();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        a.Add(ReadValue(reader));
                    }
                    return a;
                default:
                    return reader.Value;
            }
        }
    }
}
