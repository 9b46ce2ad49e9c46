/*
 * Measures and generates page names made of a counter and an optional subcounter, compared only by
 * their trailing number or last letter, so any prefix is carried over unchanged. Pages are first
 * read into PageNameData, then consecutive names are compared to give cumulative offsets from the
 * first page. CalculatePageNameDataFor goes the other way, stepping a start name forward or back
 * by a distance. Letters step from 'A' to 'Z', then 'a' to 'z', then continue from 'A' after an
 * added 'z'.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AltaLio.Schematic.Generator
{
    /// <summary>
    /// Class for calculation distances between page names.
    /// </summary>
    public class PageNameProcessor
    {
        /// <summary>
        /// Get number that ends the counter
        /// </summary>
        private int GetEndingNumber(string sPageNameDigit)
        {
            int pageNameValue = 0;
            bool onlyDigitCounter = false;
            // Scans back from the end to the first non-digit and converts what follows it, e.g.
            // "P012" gives 12 and "123" gives 123. Callers check that the last character is a
            // digit first, since a trailing non-digit would pass an empty string to
            // Convert.ToInt32, which throws. An empty input returns 0; digit runs beyond int range
            // throw OverflowException.
            for (int i = sPageNameDigit.Length - 1; i >= 0; i--)
            {
                if (!Char.IsDigit(sPageNameDigit[i]))
                {
                    string pageNameDigit = sPageNameDigit.Substring(i + 1);
                    pageNameValue = Convert.ToInt32(pageNameDigit);
                    onlyDigitCounter = false;
                    break;
                }
                onlyDigitCounter = true;
            }
            if (onlyDigitCounter)
                pageNameValue = Convert.ToInt32(sPageNameDigit);

            return pageNameValue;
        }

        public PageNameData GetPageNameFrom(Quadato.DorvaLix.DataModel.Page oPage)
        {
            // Both fields start empty and stay empty when the page is null or the property is
            // missing or blank, so callers never see null parts.
            var pageName = new PageNameData();
            if (oPage != null)
            {
                if (oPage.Properties.Exists(Quadato.DorvaLix.DataModel.Properties.Page.PAGE_SUBCOUNTER) &&
                    (!oPage.Properties.PAGE_SUBCOUNTER.IsEmpty &&
                    !String.IsNullOrEmpty(oPage.Properties.PAGE_SUBCOUNTER.ToString())))
                    pageName.PageNameSubCounter = oPage.Properties.PAGE_SUBCOUNTER.ToString();
            }

            if (oPage != null)
            {
                if (oPage.Properties.Exists(Quadato.DorvaLix.DataModel.Properties.Page.PAGE_COUNTER) &&
                    (!oPage.Properties.PAGE_COUNTER.IsEmpty &&
                     !String.IsNullOrEmpty(oPage.Properties.PAGE_COUNTER.ToString())))
                {
                    pageName.PageNameCounter = oPage.Properties.PAGE_COUNTER.ToString();
                }
            }

            return pageName;
        }

        public PageNameData GetPageNameFrom(Quadato.DorvaLix.DataModel.PagePropertyList pageNamePropertyList)
        {
            // Same rules as the Page overload, applied to a bare property list.
            var pageName = new PageNameData();
            if (pageNamePropertyList != null)
            {
                if (pageNamePropertyList.Exists(Quadato.DorvaLix.DataModel.Properties.Page.PAGE_SUBCOUNTER) &&
                    (!pageNamePropertyList.PAGE_SUBCOUNTER.IsEmpty &&
                     !String.IsNullOrEmpty(pageNamePropertyList.PAGE_SUBCOUNTER.ToString())))
                    pageName.PageNameSubCounter = pageNamePropertyList.PAGE_SUBCOUNTER.ToString();
            }

            if (pageNamePropertyList != null)
            {
                if (pageNamePropertyList.Exists(Quadato.DorvaLix.DataModel.Properties.Page.PAGE_COUNTER) &&
                    (!pageNamePropertyList.PAGE_COUNTER.IsEmpty &&
                     !String.IsNullOrEmpty(pageNamePropertyList.PAGE_COUNTER.ToString())))
                {
                    pageName.PageNameCounter = pageNamePropertyList.PAGE_COUNTER.ToString();
                }
            }

            return pageName;
        }

        /// <summary>
        /// Calculates the distance between two counters
        /// </summary>
        private int CalculateDistanceBetweenTwoCounters(PageNameData sPrevPageCounter,
            PageNameData sCurrentPageCounter)
        {
            // 1 is the fallback for every case that cannot be measured: null input, mismatched
            // subcounter presence, empty counters, or different main counters under a subcounter.
            int distance = 1;
            if (sCurrentPageCounter == null || sPrevPageCounter == null)
                return distance;

            if (String.IsNullOrEmpty(sPrevPageCounter.PageNameSubCounter))
            {
                // If there is not subcounter in the previous counter, the current subcounter must be empty
                if (!String.IsNullOrEmpty(sCurrentPageCounter.PageNameSubCounter))
                    return distance;

                // distance between counters = PageNameCounter
                if (String.IsNullOrEmpty(sPrevPageCounter.PageNameCounter) ||
                    String.IsNullOrEmpty(sCurrentPageCounter.PageNameCounter))
                    return distance;
                // The previous counter's last character picks the method: "3" to "5" gives 2 by
                // digits, "B" to "D" gives 2 by letters. If it is neither, distance stays 1.
                if (Char.IsDigit(sPrevPageCounter.PageNameCounter[sPrevPageCounter.PageNameCounter.Length - 1]))
                {
                    distance = CalculateDistanceForDigitCounter(sPrevPageCounter.PageNameCounter,
                        sCurrentPageCounter.PageNameCounter);
                }

                if (Char.IsLetter(sPrevPageCounter.PageNameCounter[sPrevPageCounter.PageNameCounter.Length - 1]))
                {
                    distance = CalculateDistanceForLetterCounter(sPrevPageCounter.PageNameCounter,
                        sCurrentPageCounter.PageNameCounter);
                }
            }
            else
            {
                // If there is subcounter in the previous counter, the current subcounter must have the same value
                if (String.IsNullOrEmpty(sCurrentPageCounter.PageNameSubCounter))
                    return distance;

                // With subcounters only the subcounters are compared, and only under the same main
                // counter: "4.a" to "4.c" gives 2, while "4.a" to "5.a" gives 1.
                if (sPrevPageCounter.PageNameCounter == sCurrentPageCounter.PageNameCounter)
                {
                    if (Char.IsDigit(sPrevPageCounter.PageNameSubCounter[sPrevPageCounter.PageNameSubCounter.Length - 1]))
                    {
                        distance = CalculateDistanceForDigitCounter(sPrevPageCounter.PageNameSubCounter,
                            sCurrentPageCounter.PageNameSubCounter);
                    }

                    if (Char.IsLetter(sPrevPageCounter.PageNameSubCounter[sPrevPageCounter.PageNameSubCounter.Length - 1]))
                    {
                        distance = CalculateDistanceForLetterCounter(sPrevPageCounter.PageNameSubCounter,
                            sCurrentPageCounter.PageNameSubCounter);
                    }
                }
            }
            return distance;
        }

        /// <summary>
        /// Calculates the distance between counters with letters
        /// </summary>
        private int CalculateDistanceForLetterCounter(string sPrevPageCounter, string sCurrentPageCounter)
        {
            int distance = 1;
            // Counters of different length, or a current counter not ending in a letter, give 1.
            // Only last characters are compared, so "AB" to "CD" gives 2.
            if (sPrevPageCounter.Length == sCurrentPageCounter.Length)
            {
                char prevVal = sPrevPageCounter[sPrevPageCounter.Length - 1];
                char currentVal;
                if (Char.IsLetter(sCurrentPageCounter[sCurrentPageCounter.Length - 1]))
                    currentVal = sCurrentPageCounter[sCurrentPageCounter.Length - 1];
                else
                    return distance;

                // 'a' - 'Z' - 1 is 6, the count of characters between 'Z' and 'a'; removing it
                // makes the two cases adjacent. Example: "Z" to "a" is 97 - 90 - 6 = 1, and "a" to
                // "Z" is -7 + 6 = -1.
                distance = currentVal - prevVal;
                // upper case and lower case letters follow each other directly
                if (Char.IsUpper(prevVal) && Char.IsLower(currentVal))
                    distance -= ('a' - 'Z' - 1);
                else if (Char.IsLower(prevVal) && Char.IsUpper(currentVal))
                    distance += ('a' - 'Z' - 1);
            }

            return distance;
        }

        /// <summary>
        /// Calculates the distance between counters with digits
        /// </summary>
        private int CalculateDistanceForDigitCounter(string sPrevPageCounter, string sCurrentPageCounter)
        {
            // Prefixes are ignored: "P3" to "P10" gives 7, and a decrease is negative. A current
            // counter not ending in a digit returns 0, which the caller raises to 1.
            int prevVal = GetEndingNumber(sPrevPageCounter);

            int currentVal;
            if (Char.IsDigit(sCurrentPageCounter[sCurrentPageCounter.Length - 1]))
                currentVal = GetEndingNumber(sCurrentPageCounter);
            else
                return (0);

            return currentVal - prevVal;
        }

        /// <summary>
        /// Calculates distances from first pages
        /// </summary>
        public int[] CalculateDistancesFromFirstPages(Quadato.DorvaLix.DataModel.Page[] aPages)
        {
            // Result index i matches aPages index i; the first page always gets offset 0.
            var pagesCountersForCalculation = new PageNameData[aPages.Length];
            int i = 0;
            foreach (Quadato.DorvaLix.DataModel.Page page in aPages)
            {
                pagesCountersForCalculation[i] = GetPageNameFrom(page);
                ++i;
            }

            return CalculateDistanceBetweenCounters(pagesCountersForCalculation);
        }

        /// <summary>
        /// Calculates distances between page names
        /// </summary>
        private int[] CalculateDistanceBetweenCounters(PageNameData[] pagesCountersForCalculation)
        {
            int[] distanceValues = new int[pagesCountersForCalculation.Length];
            int i = 0;
            PageNameData sPrevCounter = null;
            foreach (PageNameData sCurrentCounter in pagesCountersForCalculation)
            {
                if (sPrevCounter != null)
                {
                    int distance = CalculateDistanceBetweenTwoCounters(sPrevCounter, sCurrentCounter);
                    // A zero step, e.g. two pages named the same, still advances by 1, so equal
                    // names never share an offset; negative steps are kept.
                    if (distance == 0)
                        distance = 1;
                    // The target index is evaluated before i++, so this stores at i the previous
                    // entry plus distance, then moves i on. Example: counters "1", "2", "5", "5"
                    // give [0, 1, 4, 5].
                    distanceValues[i] = distanceValues[i++ - 1] + distance;
                }
                else
                    distanceValues[i++] = 0;

                sPrevCounter = sCurrentCounter;

            }

            return distanceValues;
        }

        /// <summary>
        /// Calculates PageName for new Page.
        /// Be careful this method will throw exceptions of type ArgumentException for not possible distances i.e. large negative values.
        /// </summary>
        public PageNameData CalculatePageNameDataFor(PageNameData startPageNameData, int distance)
        {
            string sResNameCounter;
            var resNameCounter = new PageNameData();

            string sStartPageCounter;
            // With a subcounter, the subcounter is stepped and the main counter copied unchanged;
            // otherwise the main counter is stepped.
            if (string.IsNullOrEmpty(startPageNameData.PageNameSubCounter))
                sStartPageCounter = startPageNameData.PageNameCounter;
            else
            {
                // subcounter is used
                sStartPageCounter = startPageNameData.PageNameSubCounter;
                resNameCounter.PageNameCounter = startPageNameData.PageNameCounter;
            }

            // Set default value
            if (string.IsNullOrEmpty(sStartPageCounter))
                sStartPageCounter = "1";

            if (distance == 0)
            {
                sResNameCounter = sStartPageCounter;
                if (string.IsNullOrEmpty(resNameCounter.PageNameCounter))
                {
                    resNameCounter.PageNameCounter = sResNameCounter;
                }
                else
                {
                    resNameCounter.PageNameSubCounter = sResNameCounter;
                }
                return resNameCounter;
            }

            // Digit branch: strips as many characters as the parsed number prints, then appends
            // the new number. "P9" + 3 gives "P12"; "P09" + 2 removes only "9" and gives "P011";
            // negative results keep their sign, e.g. "P3" - 5 gives "P-2".
            if (Char.IsDigit(sStartPageCounter[sStartPageCounter.Length - 1]))
            {
                int iResName;
                iResName = GetEndingNumber(sStartPageCounter);
                sResNameCounter = sStartPageCounter.Remove(sStartPageCounter.Length - iResName.ToString(CultureInfo.InvariantCulture).Length);
                sResNameCounter += (iResName + distance).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // At this moment only letter counter should be here

                char sResChar;

                sResChar = sStartPageCounter[sStartPageCounter.Length - 1];

                sResNameCounter = sStartPageCounter.Remove(sStartPageCounter.Length - 1);

                // Each pass either lands inside the current case range and sets distance to 0, or
                // uses up the steps to that range's edge and moves on. Examples: "Y" + 3 goes Z,
                // a, b to "b"; "y" + 3 passes 'z', appends "z" to the prefix and restarts at 'A',
                // giving "zB"; "b" - 3 goes a, Z, Y to "Y".
                while (distance != 0)
                {
                    // upper case letter
                    if (sResChar <= (int)'Z')
                    {
                        if ((sResChar + distance) <= (int)'Z')
                        {
                            // continue with upper case letter
                            sResChar = (char)(sResChar + distance);
                            distance = 0;
                        }
                        else
                        {
                            // distance is larger, continue with lower case letters
                            distance = distance - (((int)'Z' - sResChar) + 1);
                            sResChar = 'a';
                        }
                    }
                    else
                    {
                        if (((sResChar + distance) >= (int)'a') && ((sResChar + distance) <= (int)'z'))
                        {
                            // continue with lower case letter 
                            sResChar = (char)(sResChar + distance);
                            distance = 0;
                        }
                        else if ((sResChar + distance) > (int)'z')
                        {
                            // distance is larger than countinue with another number 
                            distance = distance - (((int)'z' - sResChar) + 1);

                            sResChar = 'A';
                            sResNameCounter += "z";

                        }
                        else
                        {
                            // continue with upper case letter
                            distance = distance + (sResChar - (int)'a') + 1;
                            sResChar = 'Z';
                        }

                    }
                }
                sResNameCounter += sResChar;
            }

            // The result goes to the counter unless a main counter was carried over; a start with
            // a subcounter but an empty main counter therefore puts the stepped subcounter into
            // the counter.
            if (string.IsNullOrEmpty(resNameCounter.PageNameCounter))
            {
                resNameCounter.PageNameCounter = sResNameCounter;
                return resNameCounter;
            }

            resNameCounter.PageNameSubCounter = sResNameCounter;
            return resNameCounter;
        }
    }
}
