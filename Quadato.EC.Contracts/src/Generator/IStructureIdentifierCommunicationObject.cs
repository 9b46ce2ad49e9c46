namespace Quadato.EC.Contracts.Generator
{
    public interface IStructureIdentifierCommunicationObject
    {
        /// <summary>The value of document type. Empty will pickup the project setting.</summary>
        string DocumentType { get; set; }

        /// <summary>The value of the functional assignment. Empty will pickup the project setting.</summary>
        string FunctionalAssignment { get; set; }

        /// <summary>The value of the higher level function. Empty will pickup the project setting.</summary>
        string HigherLevelFunction { get; set; }

        /// <summary>The value of the function number format . Empty will pickup the project setting.</summary>
        string HigherLevelFunctionNumber { get; set; }

        /// <summary>The value of the installation site. Empty will pickup the project setting.</summary>
        string InstallationSite { get; set; }

        /// <summary>The value of the mounting location. Empty will pickup the project setting.</summary>
        string MountingLocation { get; set; }

        /// <summary>The value of the page name. Empty will pickup the project setting.</summary>
        string PageName { get; set; }

        /// <summary>The value of user-defined. Empty will pickup the project setting.</summary>
        string UserDefined { get; set; }
    }
}
