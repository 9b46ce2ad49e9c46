// Host stand-in: the configurator bridge's macro access (part 003; not the real platform). Macros are the stand-in's
// XML macro files under $(MD_MACROS); the variants the user selected in the host are kept in SelectedVariants.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.MasterData;
using Quadato.EC.Contracts.Generator;
using Quadato.EC.Contracts.Macro;

public partial class XEcTMacroDataProvider
{
    public enum TExportMode { emExportAllMacros, emExportAllMacrosBefore800, emDoNotExportMacros }

    public static TExportMode ExportMode { get; set; } = TExportMode.emDoNotExportMacros;

    /// <summary>The host side: the selected macro variants with their macro project.</summary>
    public static readonly List<Tuple<VariantReference, string>> SelectedVariants = new List<Tuple<VariantReference, string>>();

    public string GetMacroBaseDir()
    {
        return PathMap.SubstitutePath("$(MD_MACROS)");
    }

    public List<PlaceholderData> GetPlaceholderData(VariantReference variant)
    {
        string file = variant.MacroReference.FileName;
        var macro = new WindowMacro();
        macro.Open(Path.IsPathRooted(file) ? file : Path.Combine(GetMacroBaseDir(), file), null,
            (WindowMacro.Enums.RepresentationType)variant.RepresentationTypeId, variant.VariantId);
        return macro.Objects.OfType<PlaceHolder>().Select(p => new PlaceholderData(p.Name) { Variables = p.VariableNames.ToList() }).ToList();
    }

    /// <summary>The host asks the user for a variant; without a user: the first selected one, else null.</summary>
    public VariantReference SelectVariant()
    {
        return GetAllSelectedVariants().Select(v => v.Item1).FirstOrDefault();
    }

    public void ShowPreview(VariantReference variant)
    {
        Console.WriteLine("[Preview] " + variant.MacroReference.FileName + " " + VariantReference.GetVariantNameFromId(variant.VariantId));
    }

    public static IList<Tuple<VariantReference, string>> GetAllSelectedVariants()
    {
        lock (SelectedVariants)
            return SelectedVariants.ToList();
    }

    /// <summary>Exports the macros the objects name from the current macro project (here: printed).</summary>
    public static void ExportMacrosFromMacroProject(IList<IMacroCommunicationObject> macros)
    {
        foreach (IMacroCommunicationObject macro in macros)
            Console.WriteLine("[Export " + ExportMode + "] " + macro.Path + " " + macro.Variant);
    }
}
