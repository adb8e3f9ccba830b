/*
 * Converts values of type T to and from a JSON envelope that carries a "type" name and a "dto"
 * body. WriteJson asks an ISysBaseModelSerialize value for its data and wraps it. ReadJson accepts
 * either an inline object or a string holding JSON, resolves the named type through
 * ResolveContentType, and deserializes the body into that type. Resolution admits only types from
 * this assembly or the core library, checked recursively through element and generic argument
 * types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Interface;
using System;
using System.Linq;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 内容转换器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ContentJsonConverter<T> : JsonConverter
    {
        /// <summary>判断是否需要解析</summary>
        /// <param name="objectType">类型</param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T);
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
                // A null value that is not the start of an object means there is no object to
                // read, so null is returned.
                if (reader.Value == null && reader.TokenType != JsonToken.StartObject)
                    return null;
                // An inline object is loaded and turned back into text, so both the object form
                // and the string-wrapped form reach JObject.Parse in the same way.
                var reValueStr = reader.TokenType == JsonToken.StartObject ? JObject.Load(reader).ToString() : reader.Value.ToString();
                JObject jo = JObject.Parse(reValueStr);
                JToken type = null;
                if (jo.TryGetValue("type", out type))
                {
                    // When "dto" is absent, the whole object, including its "type" key, is
                    // deserialized as the resolved type.
                    return JsonConvert.DeserializeObject((jo["dto"] ?? jo).ToString(), ResolveContentType(type.ToString()));
                }
                // Without a "type" key, the text is deserialized with no target type, which yields
                // a JObject rather than a model.
                return JsonConvert.DeserializeObject(reValueStr);
            }
            catch 
            {
                // Any parse, resolution or deserialization failure becomes a null result instead
                // of an exception.
                return null;
            }
        }

        private static Type ResolveContentType(string typeName)
        {
            Type resolved = Type.GetType(typeName);
            if (resolved != null && !IsKnownAssemblyType(resolved))
            {
                throw new JsonSerializationException("不支持的内容类型：" + typeName);
            }
            return resolved;
        }

        private static bool IsKnownAssemblyType(Type type)
        {
            // Arrays and other element-bearing types are judged by their element type, so Foo[] is
            // accepted exactly when Foo is.
            if (type.HasElementType)
                return IsKnownAssemblyType(type.GetElementType());
            if (type.Assembly != typeof(ContentJsonConverter<T>).Assembly && type.Assembly != typeof(object).Assembly)
                return false;
            return type.GetGenericArguments().All(IsKnownAssemblyType);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var ser = value as ISysBaseModelSerialize;
            if (ser != null)
            {
                var obj = ser.GetData(false);
                JObject jObject = JObject.FromObject(obj);
                JObject jObject2 = new JObject();
                // Only the full name is written, without an assembly, and ReadJson later passes
                // this string to Type.GetType.
                jObject2.Add("type", obj.GetType().FullName);
                jObject2.Add("dto", jObject);
                jObject2.WriteTo(writer, serializer.Converters.ToArray());
            }
            else
            {
                // A value lacking the interface is written as a plain text string instead of an
                // envelope.
                writer.WriteValue("未实现IModelSerialize接口。");
            }
        }
    }
}
