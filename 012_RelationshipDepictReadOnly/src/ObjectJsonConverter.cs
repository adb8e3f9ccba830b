/*
 * Handles members declared as object. ReadJson returns primitive values unchanged. For JSON
 * objects, whether inline or inside a string, it uses a "type" entry to deserialize either the
 * "dto" body or the whole object. The type is limited to this assembly or the core library.
 * WriteJson writes the value's JToken form.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 内容转换器
    /// </summary>
    public class ObjectJsonConverter : JsonConverter
    {
        /// <summary>判断是否需要解析</summary>
        /// <param name="objectType">类型</param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }
        /// <summary>反转成JSON</summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                JObject jo;
                // A null reader value means the reader sits on a token such as the start of an
                // object, which is loaded directly. Any other token makes JObject.Load throw, and
                // the catch returns null.
                if (reader.Value == null)
                    jo = JObject.Load(reader);
                else if (!reader.Value.ToString().TrimStart().StartsWith("{"))
                    return reader.Value;
                else
                    jo = JObject.Parse(reader.Value.ToString());
                JToken type = null;
                if (jo.TryGetValue("type", out type))
                {
                    // With "dto" present only that body is deserialized; otherwise the whole
                    // object, "type" key included, goes to the resolved type.
                    if (jo.GetValue("dto") != null)
                    {
                        Type type1 = ResolveContentType(type.ToString());
                        return JsonConvert.DeserializeObject(jo["dto"].ToString(), type1);
                    }
                    else
                    {
                        return JsonConvert.DeserializeObject(jo.ToString(), ResolveContentType(type.ToString()));
                    }

                }
                // Without a "type" key, the object deserializes untyped and gives a JObject.
                return JsonConvert.DeserializeObject(jo.ToString());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Type ResolveContentType(string typeName)
        {
            Type resolved = Type.GetType(typeName);
            // A name that does not resolve comes back as null and passes through; only a resolved
            // type outside the two allowed assemblies is rejected.
            if (resolved != null && !IsKnownAssemblyType(resolved))
            {
                throw new JsonSerializationException("不支持的内容类型：" + typeName);
            }
            return resolved;
        }

        private static bool IsKnownAssemblyType(Type type)
        {
            if (type.HasElementType)
                return IsKnownAssemblyType(type.GetElementType());
            if (type.Assembly != typeof(ObjectJsonConverter).Assembly && type.Assembly != typeof(object).Assembly)
                return false;
            return type.GetGenericArguments().All(IsKnownAssemblyType);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // JToken.FromObject is called without the serializer, so converters registered on that
            // serializer are not applied to nested values.
            JToken jObject = JToken.FromObject(value);
            jObject.WriteTo(writer);
        }
    }
}
