/*
 * Computes a checksum of a macro file that does not change when parts altered after instantiation
 * change. The file is read, and the quoted values of listed attributes and the id parts of certain
 * values are dropped byte by byte. The remaining bytes are hashed with MD5 into a lowercase hex
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Quadato.DorvaLix.Base;

namespace Quadato.IxmeZo.EC.DispatchingHelper
{
    public class MacroChecksumCalc
    {
        public static string CalcMacroChecksum(string filename)
        {
            // A relative name is placed under $(MD_MACROS). A name that already has that prefix,
            // or a rooted path, is used as it is.
            if (!Path.IsPathRooted(filename) && !filename.StartsWith(@"$(MD_MACROS)\", StringComparison.OrdinalIgnoreCase))
                filename = @"$(MD_MACROS)\" + filename;
            try
            {
                var fileBytes = File.ReadAllBytes(PathMap.SubstitutePath(filename));
                byte[] cleanedFile = RemoveMutableParts(fileBytes);
                using (MD5 md5 = MD5.Create())
                {
                    return HashToFilename(md5.ComputeHash(cleanedFile));
                }
            }
            catch (Exception)
            {
            }
            // Any failure, such as a missing file, yields an empty string instead of an exception.
            return string.Empty;
        }

        private static string HashToFilename(byte[] hash)
        {
            var sb = new StringBuilder();
            foreach (var t in hash)
            {
                // Each byte becomes two lowercase hex digits, e.g. 0x0A gives 0a, so the 16-byte
                // MD5 hash gives 32 characters.
                sb.Append(t.ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// removes parts from the macro which can be modified after macro instantiation
        /// example: ItemId inside attribute value can be modified by line ends or depthgroups
        /// </summary>
        /// <param name="filedata"></param>
        /// <returns></returns>
        private static byte[] RemoveMutableParts(byte[] filedata)
        {
            var result = new List<byte>();
            var insideString = false;
            var mutableId = false;
            for (var i = 0; i < filedata.Length; i++)
            {
                var byteData = filedata[i];
                // Each byte is kept or dropped before the state below changes. So an opening quote
                // or slash that starts a dropped run is itself kept, and the byte that ends a run
                // is dropped.
                if (!mutableId)
                    result.Add(byteData);
                if (insideString && byteData == '/')
                {
                    // A slash inside a string re-evaluates dropping. Bytes after a qualifying
                    // slash are removed until the next slash that does not qualify, or until the
                    // closing quote.
                    mutableId = IsMutableId(filedata, i);
                }
                if (byteData == '"')
                {
                    insideString = !insideString;
                    // At an opening quote, the value is dropped if an ignored attribute precedes
                    // it. Example: ' Version="2.9"' keeps ' Version="' and drops '2.9"'. At a
                    // closing quote, insideString becomes false, so dropping stops.
                    mutableId = insideString && ContainsIgnoreKeyword(filedata, i);
                }
            }

            return result.ToArray();
        }

        //uses keywords ItemId and ItemRef, but ignores it, if it is a ConnPoint, CoinPointRef, AssemblyLine or AssemblyLineRef
        private static bool IsMutableId(byte[] filedata, int index)
        {
            // Returns true when one of the listed numbers sits right before the slash, that number
            // follows a quote or semicolon, and a digit follows the slash. Example: in "17/123",
            // 123 and the closing quote are dropped. The length check keeps the read of the byte
            // before the number inside the array.
            return new[] {"4","5","6","17","26","30","31","32","34","37","42","44","52","59","70","76","83","88","89","91","93",
                          "97","101","106","122","130","131","132","144","212","217",
                          "218","219","231","234","241"}
            .Where(keyword => index > keyword.Length + 1 && char.IsDigit((char) filedata[index + 1]))
            .Select(keyword => new {keyword,initialByte = filedata[index - keyword.Length - 1] })
            .Where(e => (e.initialByte == '"' || e.initialByte == ';') && Encoding.UTF8.GetString(filedata, index - e.keyword.Length, e.keyword.Length).Equals(e.keyword))
            .Select(e => e.keyword).Any();
        }

        private static bool ContainsIgnoreKeyword(byte[] filedata, int index)
        {
            // Returns true when the bytes just before the quote equal one of these strings. Each
            // string ends in =, so only the quote that opens that attribute's value matches.
            return new[] {" Build=", " Version="," SchemaVersion=", " A62=", " A133=", " A134=", " A683=", " A2852=", " A3086=", " A3173=", " A3186=",
                          " R1906=", "<EplanPxfRoot Name="}
                .Where(keyword => index > keyword.Length)
                .Any(keyword => Encoding.UTF8.GetString(filedata, index - keyword.Length, keyword.Length).Equals(keyword));
        }
    }
}
