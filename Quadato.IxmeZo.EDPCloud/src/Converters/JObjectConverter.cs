/*
 * Base for read-only converters that pick a concrete type by looking at the JSON first. ReadJson
 * buffers the whole object into a JObject and asks Create for an instance based on its keys. It
 * then lets the serializer populate that instance from a second reader over the same object.
 * Writing always throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Quadato.IxmeZo.EDPCloud.Converters
{
    public abstract class JObjectConverter<T> : JsonConverter
    {
        protected abstract T Create(JObject jObject);
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var target = Create(jObject);
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException("JObjectConverter should only be used while deserializing.");
        }
    }
}
