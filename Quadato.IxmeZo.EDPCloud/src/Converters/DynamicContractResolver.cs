/*
 * Adjusts Json.NET property contracts: the member whose name matches shouldBeData, ignoring case,
 * is written and read as "data", and the member matching shouldBeIgnored is left out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace Quadato.IxmeZo.EDPCloud.Converters
{
    internal class DynamicContractResolver : DefaultContractResolver
    {
        private readonly string _shouldBeData;
        private readonly string _shouldBeIgnored;

        public DynamicContractResolver(string shouldBeData, string shouldBeIgnored)
        {
            _shouldBeData = shouldBeData;
            _shouldBeIgnored = shouldBeIgnored;
        }

        protected override JsonProperty CreateProperty(MemberInfo member,
            MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            if (property.PropertyName.Equals(_shouldBeData, StringComparison.OrdinalIgnoreCase))
            {
                property.PropertyName = "data";
            }

            // This runs after the rename, so passing "data" as shouldBeIgnored drops the renamed
            // property as well; e.g. ("Parts", "Hash") emits Parts under "data" and omits Hash.
            if (property.PropertyName.Equals(_shouldBeIgnored, StringComparison.OrdinalIgnoreCase))
            {
                property.Ignored = true;
            }

            return property;
        }
    }
}
