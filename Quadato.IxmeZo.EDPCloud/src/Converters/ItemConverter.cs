/*
 * Deserializes any IItem-typed value by creating a concrete Item that Json.NET then fills.
 */
using System;
using Quadato.IxmeZo.EDPCloud.Model;
using Newtonsoft.Json.Converters;

namespace Quadato.IxmeZo.EDPCloud.Converters
{
    public class ItemConverter : CustomCreationConverter<IItem>
    {
        public override IItem Create(Type objectType)
        {
            return new Item();
        }
    }
}
