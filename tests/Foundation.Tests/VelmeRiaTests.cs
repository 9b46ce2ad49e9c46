/*
 * Checks ResourceStrings: every string property yields text, and texts that take arguments have
 * placeholders for the arguments passed to them.
 */
using System;
using System.Linq;
using VelmeRia;
using Xunit;

namespace Foundation.Tests
{
    public class VelmeRiaTests
    {
        [Fact]
        public void EveryKeyGivesAText()
        {
            var strings = new ResourceStrings();
            var props = typeof(ResourceStrings).GetProperties().Where(p => p.PropertyType == typeof(string)).ToList();
            // The count pins the key set, so adding or removing a string property fails here
            // first.
            Assert.Equal(144, props.Count);
            foreach (var p in props)
                Assert.False(string.IsNullOrEmpty((string)p.GetValue(strings)), p.Name);
        }

        [Fact]
        public void TextsFitTheArgumentsAltaLioPasses()
        {
            var s = new ResourceStrings();
            Assert.Contains("P1", string.Format(s.IDS_EECONE_PAGE_NOT_FOUND, "P1"));
            Assert.Contains("script.xml", string.Format(s.IDS_EECONE_ACTION_TEXT_SCRIPT, "script.xml"));
            var two = string.Format(s.IDS_EECONE_MACRO_COLLISION, "M1", "M2");
            Assert.Contains("M1", two);
            Assert.Contains("M2", two);
            Assert.Contains("ValueSetX", string.Format(s.IDS_EECONE_PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME, "PH", "ValueSetX"));
            Assert.Contains("T1", string.Format(s.IDS_EECONE_VARIABLE_MISSING_IN_TYPICAL, "V", "T1"));
            // These two texts carry no braces, so they hold no format placeholders.
            Assert.DoesNotContain("{", s.IDS_EECONE_PAGE_IS_PROTECTED + s.IDS_EECONE_GENERATION_WAS_CANCELLED_ON_FIRST_ERROR);
            // MACRO_COLLISION needs a second argument; with only one, {1} stays unfilled and
            // string.Format throws.
            Assert.Throws<FormatException>(() => string.Format(s.IDS_EECONE_MACRO_COLLISION, "M1"));
        }
    }
}
