/*
 * Writes macro generation variables into placeholders. FillInVariables first splits the variables
 * into plain ones and ones scoped to a placeholder name by the " : " separator. It then handles
 * each placeholder either as a value-set selector, applying the record named by a variable's
 * value, or as a set of variables written into a shared "EEC" record that is applied at the end.
 * Missing variables and duplicate plain ones are reported to the generation info manager and
 * processing continues. Two static helpers read a ladder number and the X/Y mode variables from a
 * variable list.
 */
using System.Collections.Generic;
using Quadato.DorvaLix.DataModel;

namespace AltaLio.Schematic.Generator
{
    internal class PlaceHolderVariables
    {
        internal class Consts
        {
            /// <summary>
            /// Name of the record that collects all variable values for a placeholder; created on
            /// first use.
            /// </summary>
            public const string EecRecordName = "EEC";

            /// <summary>
            /// Splits "placeholder : variable" names; the spaces are part of the separator, so
            /// "PH:V" is treated as a plain variable name.
            /// </summary>
            public const string EecPHNameVariableSeparator = " : ";

            /// <summary>
            /// A value of exactly "_" is written as an empty string, clearing the variable.
            /// </summary>
            public const string EecResetVariableValuleMarker = "_";

            public const string XTag = "X";
            public const string YTag = "Y";
        }

        private readonly IGenerationInfoManager _generationInfoManager;
        private readonly IEnumerable<IPlaceHolder> _placeHolders;

        public PlaceHolderVariables(IEnumerable<IPlaceHolder> placeHolders, IGenerationInfoManager generationInfoManager)
        {
            _placeHolders = placeHolders;
            _generationInfoManager = generationInfoManager;
        }

        /// <summary>
        /// Fills Placeholders with appropriate variable values
        /// </summary>
        /// <param name="macroVariables">Generation variables</param>
        /// <param name="macroPath">Macro path</param>
        public void FillInVariables(IEnumerable<Schematic.Serializers.VariableType> macroVariables, string macroPath)
        {
            // Splitting happens once per call, so every placeholder sees the same lookup tables
            // and duplicate reports are made once.
            SplitVariablesCollections(macroVariables,
                out Dictionary<string, string> variablesWithValues,
                out Dictionary<string, Dictionary<string, string>> phNamesAndVariablesWithValues);
            var placehoderNameParser = new PlaceholderNameParser();

            foreach (IPlaceHolder placeHolder in _placeHolders)
            {
                // Collects whether any variable of this placeholder was written during the loop;
                // the EEC record is applied once after all variables.
                bool wasSet = false;
                string placeHolderName = placeHolder.Name;
                bool nameVariableIsEmpty = string.IsNullOrEmpty(placeHolderName);

                if (placehoderNameParser.GetIsVariable(placeHolderName))
                {
                    // Name="{valueset_name=value set}
                    string valueSetName = placehoderNameParser.ParseValueSet(placeHolderName);
                    // When a variable of that name exists, the placeholder is renamed to it and
                    // the record named by its value is applied if present; either miss is
                    // reported. This branch never writes the EEC record, hence the continue.
                    if (variablesWithValues.ContainsKey(valueSetName))
                    {
                        placeHolder.Name = valueSetName;
                        string setValue = variablesWithValues[valueSetName];
                        if (placeHolder.FindRecord(setValue) >= 0)
                        {
                            placeHolder.ApplyRecord(setValue);
                        }
                        else
                        {
                            _generationInfoManager.AddMessage(
                                APIError.PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME,
                                placeHolder.Name, setValue);
                        }
                    }
                    else
                        _generationInfoManager.AddMessage(APIError.VARIABLE_MISSING, valueSetName, macroPath);
                    continue;
                }

                foreach (string variableName in placeHolder.VariableNames)
                {
                    bool wasSetLocal = false;
                    string nameParts = string.Empty;

                    // A placeholder with an empty name reads plain variables; a named one reads
                    // only its own scoped variables, e.g. "Motor1 : Power" for placeholder
                    // "Motor1" and variable "Power".
                    if (nameVariableIsEmpty)
                    {
                        // Variables is in variables.xml
                        if (variablesWithValues.ContainsKey(variableName))
                        {
                            string variableValue = AdjustVariableValue(variablesWithValues[variableName]);
                            wasSetLocal = SetEecOneRecordVariable(placeHolder, variableName, variableValue);

                        }
                        else
                            nameParts = variableName;
                    }
                    else
                    {
                        // Variables are in place holder name
                        if (phNamesAndVariablesWithValues.ContainsKey(placeHolderName))
                        {
                            var variablesWithValuesInPHName =
                                phNamesAndVariablesWithValues[placeHolderName];
                            if (variablesWithValuesInPHName.ContainsKey(variableName))
                            {
                                string variableValue =
                                    AdjustVariableValue(variablesWithValuesInPHName[variableName]);
                                wasSetLocal = SetEecOneRecordVariable(placeHolder, variableName, variableValue);
                            }
                            else
                                nameParts = placeHolderName + Consts.EecPHNameVariableSeparator + variableName;
                        }
                    }
                    // nameParts stays empty when a value was found, and also when the placeholder
                    // name has no scoped variables at all, so that case reports nothing.
                    if (!string.IsNullOrEmpty(nameParts))
                        _generationInfoManager.AddMessage(APIError.VARIABLE_MISSING, nameParts, macroPath);

                    if (wasSetLocal)
                        wasSet = true;
                }

                // Apply eec variables only if they were set
                if (wasSet)
                    placeHolder.ApplyRecord(Consts.EecRecordName);
            }
        }

        /// <summary>
        /// Set eec placeholder variable
        /// </summary>
        /// <param name="placeHolder">Application of this variable</param>
        /// <param name="variableName">Name of variable to be set</param>
        /// <param name="variableValue">Value of variable to be set</param>
        private bool SetEecOneRecordVariable(IPlaceHolder placeHolder, string variableName, string variableValue)
        {
            // Creates the EEC record the first time a variable is written, then sets the value in
            // it; both paths return true, so any variable found for the placeholder causes the EEC
            // record to be applied.
            bool wasSet = false;
            if (placeHolder.FindRecord(Consts.EecRecordName) < 0)
            {
                placeHolder.AddRecord(Consts.EecRecordName);
                wasSet = true;
            }
            placeHolder.set_Value(Consts.EecRecordName, variableName, variableValue);
            wasSet = true;
            return wasSet;
        }

        /// <summary>
        /// Adjust variabels value for writing into placeholders
        /// </summary>
        /// <param name="variableValue">Variable value</param>
        /// <returns>Adjusted variable value</returns>
        private string AdjustVariableValue(string variableValue)
        {
            // Only the exact marker "_" is changed; other values, including null and empty, pass
            // through.
            string adjustedVariableValue = variableValue;
            if (!string.IsNullOrEmpty(variableValue) && variableValue.Equals(Consts.EecResetVariableValuleMarker))
                adjustedVariableValue = string.Empty;

            return adjustedVariableValue;
        }

        internal static int GetLadderNumber(List<Schematic.Serializers.VariableType> variables, string ladderColumName)
        {
            // Scans every variable, so the last one whose name matches exactly (case-sensitive)
            // wins; -1 means none matched. Convert.ToInt32 returns 0 for a null value and throws
            // FormatException for non-numeric text.
            int ladder = -1;
            foreach (Schematic.Serializers.VariableType variable in variables)
            {
                string name = variable.Name;
                if (name.Equals(ladderColumName))
                    ladder = System.Convert.ToInt32(variable.Value);
            }

            return ladder;
        }

        /// <summary>
        /// Splits standard and ph name variables into one collection and another collection for each ph name variables
        /// </summary>
        /// <param name="macroVariables">Macro variables</param>
        /// <param name="variablesWithValues">Standard variables with values</param>
        /// <param name="phNamesAndVariablesWithValues">Ph names variables with values</param>
        private void SplitVariablesCollections(IEnumerable<Schematic.Serializers.VariableType> macroVariables,
            out Dictionary<string, string> variablesWithValues,
            out Dictionary<string, Dictionary<string, string>> phNamesAndVariablesWithValues)
        {
            variablesWithValues = new Dictionary<string, string>();
            phNamesAndVariablesWithValues = new Dictionary<string, Dictionary<string, string>>();

            foreach (Schematic.Serializers.VariableType variable in macroVariables)
            {
                string name = variable.Name;
                string val = variable.Value;
                // "Motor1 : Power" splits at the first separator into placeholder "Motor1" and
                // variable "Power". A repeated scoped pair keeps its first value without a
                // message, while a repeated plain name is reported as DUPLICATE_VARIABLE and also
                // keeps its first value.
                if (name.Contains(Consts.EecPHNameVariableSeparator))
                {
                    string phName = name.Substring(0, name.IndexOf(Consts.EecPHNameVariableSeparator));
                    string phVariableName =
                        name.Substring(name.IndexOf(Consts.EecPHNameVariableSeparator) + Consts.EecPHNameVariableSeparator.Length);

                    if (!phNamesAndVariablesWithValues.ContainsKey(phName))
                    {
                        phNamesAndVariablesWithValues.Add(phName,
                            new Dictionary<string, string> {{phVariableName, val}});
                    }
                    else if (!phNamesAndVariablesWithValues[phName].ContainsKey(phVariableName))
                    {
                        phNamesAndVariablesWithValues[phName].Add(phVariableName, val);
                    }
                }
                else
                {
                    if (variablesWithValues.ContainsKey(name))
                        _generationInfoManager.AddMessage(APIError.DUPLICATE_VARIABLE, name);
                    else
                        variablesWithValues.Add(name, val);
                }
            }
        }

        /// <summary>
        /// Get X/Y mode variables for preloading later
        /// </summary>
        /// <param name="macroVariables">All macro variables</param>
        /// <returns>Dictionary of X/Y tags and their values</returns>
        public static Dictionary<string, string> GetXYModeVariables(IEnumerable<Schematic.Serializers.VariableType> macroVariables)
        {
            var XY = new Dictionary<string, string>();
            foreach (Schematic.Serializers.VariableType variable in macroVariables)
            {
                // Upper-casing makes "x" and "X" the same key; when a tag repeats, the last value
                // wins.
                string varName = variable.Name.ToUpper();
                if (varName.Equals(Consts.XTag) || varName.Equals(Consts.YTag))
                {
                    if (!XY.ContainsKey(varName))
                        XY.Add(varName, variable.Value);
                    else
                        XY[varName] = variable.Value;
                }
            }
            return XY;
        }
    }
}
