/*
 * Turns an error code and string arguments into display text. For most codes it puts the arguments
 * into that code's localized format string. Two failures are mapped to custom exceptions: a null
 * format string makes string.Format throw ArgumentNullException, which becomes a missing-resource
 * exception, and too few arguments make args indexing throw IndexOutOfRangeException, which
 * becomes a missing-parameters exception. A code with no case throws ArgumentOutOfRangeException,
 * and that exception is not caught here.
 */
using System;

namespace AltaLio
{
    public class MessageFormatter
    {
        /// <summary>
        /// Most codes read one argument. VARIABLE_MISSING,
        /// PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME and MACRO_COLLISION read two, and three
        /// codes read none. Extra arguments are ignored. For example, FormatMessage(PAGE_NOT_FOUND)
        /// with no arguments fails on args[0] and ends in InfoMessageMissingParametersException.
        /// </summary>
        public string FormatMessage(APIError errorCode, params string[] args)
        {
            // Every case below either assigns this value or throws, so the empty start value is
            // only a placeholder.
            var resultMessage = string.Empty;
            try
            {
                switch (errorCode)
                {
                    // The trace code is not localized: the text is the enum name, a space and the
                    // first argument. With args ["X"] the result is "PROCESSING_INSTRUCTION X".
                    case APIError.PROCESSING_INSTRUCTION:
                        resultMessage = string.Format("{0} {1}", APIError.PROCESSING_INSTRUCTION,
                                                      args[0]);
                        break;

                    // Both arguments go into the resource in order, as {0} and {1}.
                    case APIError.VARIABLE_MISSING:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_VARIABLE_MISSING_IN_TYPICAL,
                                                      args[0],
                                                      args[1]);
                        break;

                    case APIError.PAGENAME_CONFLICT:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PAGENAME_CONFLICT,
                                                      args[0]);
                        break;

                    case APIError.PROJECT_INCOMPATIBLE:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PROJECT_INCOMPATIBLE,
                                                      args[0]);
                        break;

                    case APIError.PROJECT_UPGRADE_FAILED:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PROJECT_UPGRADE_FAILED,
                                                      args[0]);
                        break;

                    case APIError.PROJECT_LOCKED_BY:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PROJECT_LOCKED_BY, args[0]);
                        break;

                    case APIError.PROJECT_LOCKED:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PROJECT_LOCKED, args[0]);
                        break;

                    case APIError.PAGE_OVERWRITTEN:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PAGE_OVERWRITTEN, args[0]);
                        break;

                    case APIError.PAGE_NOT_FOUND:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PAGE_NOT_FOUND, args[0]);
                        break;

                    case APIError.WM_VARIANT_NOT_FOUND:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_WM_VARIANT_NOT_FOUND,
                                                      args[0]);
                        break;

                    case APIError.WM_LADDER_NOT_FOUND:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_WM_LADDER_NOT_FOUND,
                                                      args[0]);
                        break;

                    case APIError.API_EXCEPTION:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_API_EXCEPTION, args[0]);
                        break;

                    case APIError.NUMERICAL_VALUE_EXPECTED:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_NUMERICAL_VALUE_EXPECTED,
                                                      args[0]);
                        break;

                    case APIError.SCRIPT_NOT_FOUND:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_SCRIPT_NOT_FOUND, args[0]);
                        break;

                    case APIError.SCRIPT_EXECUTION_FAILED:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_SCRIPT_EXECUTION_FAILED,
                                                      args[0]);
                        break;

                    case APIError.PROJECT_NEEDS_UPGRADE:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_PROJECT_NEEDS_UPGRADE,
                                                      args[0]);
                        break;

                    case APIError.DUPLICATE_VARIABLE:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_DUPLICATE_VARIABLE, args[0]);
                        break;

                    // This code also needs two arguments. With only one, args[1] throws, and the
                    // call ends in the missing-parameters exception.
                    case APIError.PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME:
                        resultMessage = string.Format(
                            ResourcesUtilities.Strings.IDS_EECONE_PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME,
                            args[0],
                            args[1]);
                        break;

                    // This code and the hierarchy-specific codes that follow are all generation
                    // stoppers in ApiErrorClassifier. Each takes one argument.
                    case APIError.INVALID_PROJECT_HIERARCHY:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY,
                                                      args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_PLANT:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_PLANT,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_LOCATION:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_LOCATION,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_DOCTYPE:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_DOCTYPE,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_USERDEFINED:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_USERDEFINED,
                                args[0]);
                        break;

                    case APIError.INVALID_PROJECT_HIERARCHY_COUNTER:
                        resultMessage =
                            string.Format(
                                ResourcesUtilities.Strings.IDS_EECONE_INVALID_PROJECT_HIERARCHY_COUNTER,
                                args[0]);
                        break;

                    case APIError.MACRO_FILE_NOT_FOUND:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_MACRO_FILE_NOT_FOUND, args[0]);
                        break;

                    case APIError.INVALID_PAGE_NAME:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_INVALID_PAGE_NAME, args[0]);
                        break;

                    // No arguments are read and string.Format is not called. A null resource is
                    // therefore returned as it is, and it does not turn into the missing-resource
                    // exception.
                    case APIError.GENERATION_WAS_CANCELLED_ON_FIRST_ERROR:
                        resultMessage = ResourcesUtilities.Strings.IDS_EECONE_GENERATION_WAS_CANCELLED_ON_FIRST_ERROR;
                        break;

                    case APIError.MACRO_COLLISION:
                        resultMessage = string.Format(ResourcesUtilities.Strings.IDS_EECONE_MACRO_COLLISION, args[0],
                                                      args[1]);
                        break;

                    // Fixed English text, not taken from the resources, so it stays the same in
                    // every GUI language. It needs no arguments.
                    case APIError.INSERTION_TYPE_COLLISION:
                        resultMessage = "While inserting macros it is not possible to use both \"mode\" and Sequencer!\"Mode\" will be ignored.";
                        break;

                    case APIError.PAGE_IS_PROTECTED:
                        resultMessage = ResourcesUtilities.Strings.IDS_EECONE_PAGE_IS_PROTECTED;
                        break;

                    // Codes without a case land here, including several warnings such as
                    // RAIL_IS_DIAGONAL and INSTALLATIONSPACE_OVERWRITTEN. The handlers below do
                    // not catch this exception, so it reaches the caller.
                    default:
                        throw new ArgumentOutOfRangeException(string.Format("Undescribed error code: {0}", errorCode));
                }
            }
            catch (ArgumentNullException)
            {
                throw new InfoMessageMissingResourceException(errorCode, ResourcesUtilities.CurrentGuiLanguage);
            }
            catch (IndexOutOfRangeException)
            {
                throw new InfoMessageMissingParametersException(errorCode);
            }

            return resultMessage;
        }
    }
}
