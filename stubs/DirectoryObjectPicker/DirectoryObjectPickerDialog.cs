/*
 * Stand-in for the Windows directory object picker (a COM dialog wrapped by a third-party library
 * that is not served here), with the members 024 SybeNix's AddServiceWindow calls. There is no
 * directory here to pick from: ShowDialog picks the account that runs the program.
 */
using System;
using System.Collections.Generic;

namespace SybeNix
{
    [Flags]
    public enum ObjectTypes
    {
        None = 0,
        Users = 1,
        Groups = 2,
        Computers = 4,
        Contacts = 8,
        BuiltInGroups = 16,
        WellKnownPrincipals = 32,
        All = 63
    }

    [Flags]
    public enum Locations
    {
        None = 0,
        LocalComputer = 1,
        JoinedDomain = 2,
        EnterpriseDomain = 4,
        GlobalCatalog = 8,
        ExternalDomain = 16,
        Workgroup = 32,
        UserEntered = 64,
        All = 127
    }

    public class DirectoryObject
    {
        public string Name { get; set; }
        public string Upn { get; set; }
        public object[] FetchedAttributes { get; set; } = new object[0];
    }

    public class DirectoryObjectPickerDialog
    {
        public ObjectTypes AllowedObjectTypes { get; set; }
        public ObjectTypes DefaultObjectTypes { get; set; }
        public Locations AllowedLocations { get; set; }
        public Locations DefaultLocations { get; set; }
        public bool MultiSelect { get; set; }
        public string TargetComputer { get; set; }
        public bool SkipDomainControllerCheck { get; set; }
        public bool ShowAdvancedView { get; set; }
        /// <summary>
        /// An ADsPathsProviders value (that enum is declared in SybeNix itself).
        /// </summary>
        public Enum Providers { get; set; }
        public List<string> AttributesToFetch { get; } = new List<string>();
        public DirectoryObject[] SelectedObjects { get; private set; } = new DirectoryObject[0];

        public void SetCredentials(string userName, string password)
        {
        }

        /// <summary>
        /// Picks the account that runs the program: its name and UPN user@domain (the window shows DOMAIN\user).
        /// </summary>
        public bool ShowDialog()
        {
            SelectedObjects = new[] { new DirectoryObject { Name = Environment.UserName, Upn = Environment.UserName + "@" + Environment.UserDomainName } };
            return true;
        }
    }

    public static class NameTranslator
    {
        /// <summary>
        /// user@example.com gives EXAMPLE\user.
        /// </summary>
        public static string TranslateUpnToDownLevel(string upn)
        {
            var parts = upn.Split('@');
            return parts[1].Split('.')[0].ToUpper() + "\\" + parts[0];
        }
    }
}
