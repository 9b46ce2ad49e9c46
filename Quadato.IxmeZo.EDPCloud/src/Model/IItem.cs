/*
 * Describes one file in a package and the file kinds it can have.
 */
namespace Quadato.IxmeZo.EDPCloud.Model
{
    /// <summary>
    /// EnumMember values give the JSON text of each kind. Undefined has none and is declared first,
    /// so the lenient converter on Item.Type falls back to it for unknown text.
    /// </summary>
    public enum FileType
    {
        Undefined,

        [System.Runtime.Serialization.EnumMember(Value = "partxml")]
        PartXml,

        [System.Runtime.Serialization.EnumMember(Value = "picture")]
        Picture,

        [System.Runtime.Serialization.EnumMember(Value = "macro")]
        Macro,

        [System.Runtime.Serialization.EnumMember(Value = "project")]
        Project,

        [System.Runtime.Serialization.EnumMember(Value = "macro3d")]
        Macro3D,

        [System.Runtime.Serialization.EnumMember(Value = "contour")]
        Contour,

        [System.Runtime.Serialization.EnumMember(Value = "gmacro")]
        GMacro,

        [System.Runtime.Serialization.EnumMember(Value = "document")]
        Document,

        [System.Runtime.Serialization.EnumMember(Value = "edz")]
        Edz
    }

    public interface IItem
    {
        string Locator { get; set; }

        string Name { get; set; }

        FileType Type { get; set; }

        int FileSize { get; set; }

        string CheckSum { get; set; }

        Status Status { get; set; }

        bool IsMainPart { get; }

        Result Validate();
    }
}
