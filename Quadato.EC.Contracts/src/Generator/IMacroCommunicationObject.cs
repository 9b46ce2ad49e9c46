using System.Collections.Generic;

namespace Quadato.EC.Contracts.Generator
{
    /// <summary>Interface for a source object. It is designed to compute variables based on page
    /// informations.</summary>
    public interface IMacroCommunicationObject
    {
        /// <summary>The value of the path of the macro. Empty will work for the current project.</summary>
        string Path { get; set; }
        /// <summary>The value of the representation type. Empty will work for the current project.</summary>
        string RepresentationType { get; set; }
        /// <summary>The value of the structure identifier for the macro call.</summary>
        IStructureIdentifierCommunicationObject Structure { get; set; }
        /// <summary>All variables to be used on execution. If no value could be found it will be ignored.</summary>
        Dictionary<string, string> Variables { get; set; }
        /// <summary>The value of the variant. Empty will work for the current project.</summary>
        string Variant { get; set; }
    }
}
