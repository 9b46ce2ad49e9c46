/*
 * Converts the instruction's textual representation type and variant letter into the enum value
 * and index that the macro API takes.
 */
using System;
using Quadato.DorvaLix.DataModel.MasterData;

namespace AltaLio.Schematic.Generator
{
    internal class MacroParametersConverter
    {
        private readonly string _representationType;
        private readonly string _variant;

        public MacroParametersConverter(string repType, string variant)
        {
            _representationType = repType;
            _variant = variant;
        }

        /// <summary>
        /// Parses case-insensitively. Text that does not parse yields -1 cast to the enum instead
        /// of throwing.
        /// </summary>
        public WindowMacro.Enums.RepresentationType GetRepresentationType()
        {
            const WindowMacro.Enums.RepresentationType repType = (WindowMacro.Enums.RepresentationType) (-1);
            WindowMacro.Enums.RepresentationType result;
            if (Enum.TryParse(_representationType, true, out result))
            {
                return result;
            }
            return repType;
        }

        /// <summary>
        /// Only the first character counts. It is uppercased and reduced by 65, so "a" or "A" gives
        /// 0 and "c" gives 2; null or empty gives 0.
        /// </summary>
        public int GetVariant()
        {
            var result = 0;
            if (!String.IsNullOrEmpty(_variant))
            {
                result = _variant.ToUpperInvariant()[0] - 65;
            }
            return result;
        }
    }
}
