/*
 * Holds a placeholder's name with its variable names and value sets; both lists start empty.
 */
using System.Collections.Generic;

namespace Quadato.EC.Contracts.Macro
{
    /// <summary cref="BaseData">Macro Data</summary>
    public class PlaceholderData : BaseData
    {
        /// <summary>
        /// Both lists are created here, so callers can add to them without null checks.
        /// </summary>
        public PlaceholderData(string name)
        {
            Name = name;
            Variables = new List<string>();
            ValueSets = new List<ValueSet>();
        }

        public string Name { get; set; }

        public List<string> Variables { get; set; }
        public List<ValueSet> ValueSets { get; set; }

        /// <summary>
        /// A static field that is not const, so assigning it changes the value for all code.
        /// </summary>
        public static string PlaceholderAndVariableSeparator = " : ";
    }
}
