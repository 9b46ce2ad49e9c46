/*
 * Holds a page name split into a main counter and an optional subcounter, the part after the first
 * dot.
 */
namespace AltaLio.Schematic.Generator
{
    public class PageNameData
    {
        public string PageNameCounter { get; set; }

        public string PageNameSubCounter { get; set; }

        public PageNameData()
        {
            PageNameCounter = "";
            PageNameSubCounter = "";
        }

        public PageNameData(string pageCounter, string pageSubCounter)
        {
            PageNameCounter = pageCounter;
            PageNameSubCounter = pageSubCounter;
        }

        /// <summary>
        /// Splits at the first '.': "12.3.4" gives counter "12" and subcounter "3.4". Without a
        /// dot, or with null, the unset parts stay null rather than empty.
        /// </summary>
        public PageNameData(string pageName)
        {
            if (pageName != null)
                if (pageName.IndexOf(".", System.StringComparison.Ordinal) == -1)
                    PageNameCounter = pageName;
                else
                {
                    PageNameCounter = pageName.Substring(0, pageName.IndexOf(".", System.StringComparison.Ordinal));
                    PageNameSubCounter = pageName.Substring(pageName.IndexOf(".", System.StringComparison.Ordinal) + 1);
                }
        }
    }
}
