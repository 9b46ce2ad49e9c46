using Quadato.EC.Contracts;

namespace Quadato.EC.Contracts.Generator
{
    /// <summary>Transfer object of macro call structure identifiers.</summary>
    public class StructureIdentifierCommunicationObject : IStructureIdentifierCommunicationObject
    {
        /// <summary> ctor.</summary>
        public StructureIdentifierCommunicationObject()
        {
            FunctionalAssignment = string.Empty;
            HigherLevelFunction = string.Empty;
            InstallationSite = string.Empty;
            MountingLocation = string.Empty;
            HigherLevelFunctionNumber = string.Empty;
            DocumentType = string.Empty;
            UserDefined = string.Empty;
            PageName = string.Empty;
        }

        /// <summary>The value of the functional assignment. Empty will pickup the project setting.</summary>
        public string FunctionalAssignment { get; set; }

        /// <summary>The value of the higher level function. Empty will pickup the project setting.</summary>
        public string HigherLevelFunction { get; set; }

        /// <summary>The value of the installation site. Empty will pickup the project setting.</summary>
        public string InstallationSite { get; set; }

        /// <summary>The value of the mounting location. Empty will pickup the project setting.</summary>
        public string MountingLocation { get; set; }

        /// <summary>The value of the function number format . Empty will pickup the project setting.</summary>
        public string HigherLevelFunctionNumber { get; set; }

        /// <summary>The value of document type. Empty will pickup the project setting.</summary>
        public string DocumentType { get; set; }

        /// <summary>The value of user-defined. Empty will pickup the project setting.</summary>
        public string UserDefined { get; set; }

        /// <summary>The value of the page name. Empty will pickup the project setting.</summary>
        public string PageName { get; set; }
    }
}
