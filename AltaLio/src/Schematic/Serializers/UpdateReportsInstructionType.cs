/*
 * UpdateReports instruction with only the row and page structure.
 */
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[XmlType("UpdateReports")]
public class UpdateReportsInstructionType : InstructionWithPageStructureType
{
}
