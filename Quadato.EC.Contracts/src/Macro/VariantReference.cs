using System.Globalization;

namespace Quadato.EC.Contracts.Macro
{
    /// <summary cref="BaseData">Variant reference data</summary>
    public class VariantReference : BaseData
    {
        /// <summary>The variant id.</summary>
        public int VariantId { get; set; }
        /// <summary>The representation type id.</summary>
        public int RepresentationTypeId { get; set; }

        public MacroReference MacroReference { get; set; }

        /// <summary>ctor.</summary>
        public VariantReference(MacroReference mr, int nVariant, int nRepType)
        {
            MacroReference = mr;
            VariantId = nVariant;
            RepresentationTypeId = nRepType;
        }

        /// <summary> Calculate the variant name for the variant id.</summary>
        /// <param name="variantId">The variant id to convert to the variant name.</param>
        public static string GetVariantNameFromId(int variantId)
        {
            return ((char)('A' + variantId)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
