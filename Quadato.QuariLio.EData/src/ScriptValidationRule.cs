using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quadato.QuariLio.EData
{
    //
    // Summary:
    //     Represents a rule that can be checked during data binding.
    public class ScriptValidationRule : ValidationRule
    {
        private ToggleButton m_enabler = null;

        // set the enabler
        public ScriptValidationRule(ref RadioButton enabler) { m_enabler = enabler; }

        /// <summary>
        /// Checks whether the input path starts with http
        /// 
        /// Input: sPath
        /// Output: ValidationResult with result
        /// </summary>
        /// <param name="value">Path to validate</param>
        /// <param name="cultureInfo">culture</param>
        /// <returns>ValidationResult</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // is enabler checked?
                if (m_enabler == null || (m_enabler.IsChecked == true && m_enabler.IsEnabled == true))
                {
                    string sPath = value as string;
                    if (string.IsNullOrWhiteSpace(sPath) || !sPath.StartsWith("http", true, null))
                    {
                        return new ValidationResult(false, Properties.Resources.ScriptMustStartWithHTTP);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, ex.Message);
            }

            return new ValidationResult(true, null);
        }
    }
}
