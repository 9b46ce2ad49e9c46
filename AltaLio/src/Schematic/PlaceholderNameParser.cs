/*
 * Detects placeholder names that contain "#<name>" and extracts the text between the angle
 * brackets.
 */
using System;
using System.Text.RegularExpressions;

namespace AltaLio.Schematic
{
    public class PlaceholderNameParser
    {
        private readonly Regex _nameAsVariablePattern = new Regex(@"#<([\w+^%$;.!~)(@,-{|}~ \t]+)>");
        public bool GetIsVariable(string placeHolderName)
        {
            return _nameAsVariablePattern.Match(placeHolderName).Success;
        }

        /// <summary>
        /// Because the pattern has one capture group, a single match splits into prefix, captured
        /// name and suffix. For example, "x#&lt;Set1&gt;y" gives "Set1". No match, or two or more
        /// matches, give an empty string.
        /// </summary>
        public string ParseValueSet(string placeHolderName)
        {
            if (placeHolderName == null) throw new ArgumentNullException(nameof(placeHolderName));
            string valueSetName = string.Empty;
            string[] sections = _nameAsVariablePattern.Split(placeHolderName);
            if(sections.Length == 3)
                valueSetName = sections[1];
            
            return valueSetName;
        }
    }
}
