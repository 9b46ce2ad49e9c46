using System.Collections.Generic;

namespace Quadato.EC.Contracts.Macro
{
    /// <summary>Interface for the macro data provider.</summary>
    public interface IMacroDataProvider
    {
        /// <summary>Open a variant selection dialog.</summary>
        /// <return>The selected variant or null, if nothing was selected.</return>
        VariantReference SelectVariant();

        /// <summary>Returns the placeholders from the macro variant.</summary>
        /// <param name="variant">The variant to read the placeholders from.</param>
        /// <return>The placeholders from the macro variant, empty list if no placeholder is present.</return>
        List<PlaceholderData> GetPlaceholderData(VariantReference variant);

        /// <summary>Returns the checksum for the macro variant.</summary>
        /// <param name="variant">The variant to calculate the checksum for.</param>
        /// <return>The checksum for the given variant.</return>
        string GetChecksum(VariantReference variant);

        /// <summary>Open a preview dialog for the variant.</summary>
        /// <param name="variant">The variant to show.</param>
        void ShowPreview(VariantReference variant);

        string GetMacroBaseDir();
    }
}
