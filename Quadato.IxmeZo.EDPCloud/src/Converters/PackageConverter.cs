/*
 * Picks the concrete IPackage for a JSON object from the keys it has, matched ignoring case. Hash
 * with PartNumber gives AltKeyPackage if AltKey is present, else P8PartNumberPackage if
 * P8PartNumber is, else InsertDevicePackage. Hash alone gives MacroPackage when RepresentationType
 * or Variant is present, else ImportPackage. PartNumber alone gives ManifestPackage.
 */
using System;
using Quadato.IxmeZo.EDPCloud.Model;
using Newtonsoft.Json.Linq;

namespace Quadato.IxmeZo.EDPCloud.Converters
{
    public class PackageConverter : JObjectConverter<IPackage>
    {
        protected override IPackage Create(JObject obj)
        {
            if (obj.GetValue("Hash", StringComparison.CurrentCultureIgnoreCase) != null &&
                obj.GetValue("PartNumber", StringComparison.CurrentCultureIgnoreCase) != null)
            {
                // This is checked before P8PartNumber, so an object carrying both keys becomes an
                // AltKeyPackage.
                if (obj.GetValue("AltKey", StringComparison.CurrentCultureIgnoreCase) != null)
                {
                    return new AltKeyPackage();
                }

                if (obj.GetValue("P8PartNumber", StringComparison.CurrentCultureIgnoreCase) != null)
                {
                    return new P8PartNumberPackage();
                }

                return new InsertDevicePackage();
            }

            if (obj.GetValue("Hash", StringComparison.CurrentCultureIgnoreCase) != null)
            {
                if(obj.GetValue("RepresentationType", StringComparison.CurrentCultureIgnoreCase) != null || obj.GetValue("Variant", StringComparison.CurrentCultureIgnoreCase) != null)
                {
                    return new MacroPackage();
                }

                return new ImportPackage();
            }
            if(obj.GetValue("PartNumber", StringComparison.CurrentCultureIgnoreCase) != null)
            {
                return new ManifestPackage();
            }

            // With neither Hash nor PartNumber present, no type can be chosen.
            return null;
        }
    }
}
