/*
 * Names of the file descriptions and file types that LanguageTables translates; each name is its
 * own key.
 */
namespace Quadato.Installer.Configurations
{
    /// <summary>
    /// Grouped in nested static classes so callers write EnumNames.FileDescription.X or
    /// EnumNames.FileType.X. Since these are const, their values are copied into the calling code
    /// at compile time, so changing a value only takes effect in callers that are rebuilt.
    /// </summary>
    static class EnumNames
    {
        /// <summary>
        /// Each prefix comes in an _Open/_Prog pair, and every value equals its identifier, so a
        /// value can be used directly as a lookup key. A renamed identifier must keep the same
        /// string, or the lookups it feeds stop matching.
        /// </summary>
        public static class FileDescription
        {
            public const string ELDB_Open = "ELDB_Open";
            public const string ELDB_Prog = "ELDB_Prog";
            public const string ELK_Open = "ELK_Open";
            public const string ELK_Prog = "ELK_Prog";
            public const string ELL_Open = "ELL_Open";
            public const string ELL_Prog = "ELL_Prog";
            public const string ELP_Open = "ELP_Open";
            public const string ELP_Prog = "ELP_Prog";
            public const string ELR_Open = "ELR_Open";
            public const string ELR_Prog = "ELR_Prog";
            public const string ELS_Open = "ELS_Open";
            public const string ELS_Prog = "ELS_Prog";
            public const string ELT_Open = "ELT_Open";
            public const string ELT_Prog = "ELT_Prog";
            public const string ELX_Open = "ELX_Open";
            public const string ELX_Prog = "ELX_Prog";
            public const string ELKX_Open = "ELKX_Open";
            public const string ELKX_Prog = "ELKX_Prog";
            public const string ZW1_Open = "ZW1_Open";
            public const string ZW1_Prog = "ZW1_Prog";
            public const string ZW2_Open = "ZW2_Open";
            public const string ZW2_Prog = "ZW2_Prog";
            public const string ZW3_Open = "ZW3_Open";
            public const string ZW3_Prog = "ZW3_Prog";
            public const string ZW4_Open = "ZW4_Open";
            public const string ZW4_Prog = "ZW4_Prog";
            public const string ZW5_Open = "ZW5_Open";
            public const string ZW5_Prog = "ZW5_Prog";
            public const string ZW6_Open = "ZW6_Open";
            public const string ZW6_Prog = "ZW6_Prog";
            public const string ZW7_Open = "ZW7_Open";
            public const string ZW7_Prog = "ZW7_Prog";
            public const string ZW8_Open = "ZW8_Open";
            public const string ZW8_Prog = "ZW8_Prog";
            public const string ZW9_Open = "ZW9_Open";
            public const string ZW9_Prog = "ZW9_Prog";
            public const string ZWA_Open = "ZWA_Open";
            public const string ZWA_Prog = "ZWA_Prog";
            /// <summary>
            /// The only _Edit entry, and it has no _Open/_Prog partner of the same suffix. Code
            /// that builds names from a prefix plus "_Edit" finds a key only for ELKX.
            /// </summary>
            public const string ELKX_Edit = "ELKX_Edit";
        }

        /// <summary>
        /// As with FileDescription, every value equals its identifier, spelled with the same
        /// casing. Any lookup that compares these keys with case sensitivity depends on keeping the
        /// values exactly as written here.
        /// </summary>
        public static class FileType
        {
            public const string Projects = "Projects";
            public const string Forms = "Forms";
            public const string Templates = "Templates";
            public const string Symbols = "Symbols";
            public const string Administration = "Administration";
            public const string Macros = "Macros";
            public const string Revisions = "Revisions";
            public const string PlotFrames = "PlotFrames";
            public const string Translation = "Translation";
            public const string Images = "Images";
            public const string Parts = "Parts";
            public const string Documents = "Documents";
            public const string Scripts = "Scripts";
            public const string Dxf = "Dxf";
            public const string Schemes = "Schemes";
            public const string SymbolMacros = "SymbolMacros";
            public const string Xml = "Xml";
            public const string Ppe = "Ppe";
            public const string Outlines = "Outlines";
        }
    }
}
