using System.Collections.Generic;

namespace Quadato.EC.Contracts.Generator
{
    /// <summary>Transfer object for macro calculate data</summary>
    public class MacroCommunicationObject : IMacroCommunicationObject
    {
        /// <summary> ctor.</summary>
        public MacroCommunicationObject()
        {
            Path = string.Empty;
            Variant = string.Empty;
            RepresentationType = string.Empty;
            Structure = new StructureIdentifierCommunicationObject();
            Variables = new Dictionary<string, string>();
        }

        /// <summary> ctor.</summary>
        /// <param name="macroPath">Set the path property</param>
        /// <param name="macroVariant">Set the variant property</param>
        /// <param name="macroRepresentationType">Set the representation type property</param>
        public MacroCommunicationObject(string macroPath, string macroVariant, string macroRepresentationType)
        {
            Path = macroPath;
            Variant = macroVariant;
            RepresentationType = macroRepresentationType;
            Structure = new StructureIdentifierCommunicationObject();
            Variables = new Dictionary<string, string>();
        }
        
        /// <summary>The value of the path of the macro. Empty will work for the current project.</summary>
        public string Path { get; set; }

        /// <summary>The value of the variant. Empty will work for the current project.</summary>
        public string Variant { get; set; }

        /// <summary>The value of the representation type. Empty will work for the current project.</summary>
        public string RepresentationType { get; set; }

        /// <summary>The value of the structure identifier for the macro call.</summary>
        public IStructureIdentifierCommunicationObject Structure { get; set; }

        /// <summary>All variables to be used on execution. If no value could be found it will be ignored.</summary>
        public Dictionary<string, string> Variables { get; set; }
    }
}
