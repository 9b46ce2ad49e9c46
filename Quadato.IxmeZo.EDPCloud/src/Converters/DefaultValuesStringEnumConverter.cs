/*
 * Lets enum properties tolerate unknown text by returning the enum's first declared value instead
 * of failing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Quadato.IxmeZo.EDPCloud.Converters
{
    internal class DefaultValuesStringEnumConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType.BaseType == typeof(Enum))
            {
                try
                {
                    // The parse only tests the token; on success the value still comes from the
                    // base reader. A null token throws here too, so e.g. FileType then reads as
                    // Undefined.
                    Enum.Parse(objectType, reader.Value.ToString(), true);
                }
                catch (Exception)
                {
                    return objectType.GetEnumValues().GetValue(0);
                }
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
