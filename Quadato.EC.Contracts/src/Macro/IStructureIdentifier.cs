namespace Quadato.EC.Contracts.Macro
{
    /// <summary>Interface for reading the different structur identifier from the the given object.</summary>
    internal interface IStructureIdentifier
    {
        /// <summary>Gets strucure identifier "=".</summary>
        string FunctionalAssignment { get; }

        /// <summary>Gets strucure identifier "+".</summary>
        string HigherLevelFunction { get; }

        /// <summary>Gets strucure identifier "-".</summary>
        string InstallationSite { get; }

        /// <summary>Gets strucure identifier ":".</summary>
        string MountingLocation { get; }

        /// <summary>Gets strucure identifier "Dz".</summary>
        string HigherLevelFunctionNumber { get; }

        /// <summary>Gets strucure identifier "Dt".</summary>
        string DocumentType { get; }

        /// <summary>Gets strucure identifier "Du".</summary>
        string UserDefined { get; }

        /// <summary>Gets strucure identifier "Dn".</summary>
        string PageName { get; }
    }
}
