/*
 * Empty type whose presence alone marks project closing.
 */
using System;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
public class CloseProjectInstructionType
{
}
