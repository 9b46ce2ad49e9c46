/*
 * Sorts API error codes into warnings, errors, traces and generation stoppers, using two fixed
 * sets that the constructor builds once. Errors are not listed anywhere: any code that is neither
 * a warning nor the trace code counts as an error, so a code added later is an error until it is
 * put in the warning set. Stopper membership is checked apart from that split. None of the listed
 * stoppers is a warning or the trace code, so each stopper is also an error.
 */
using System.Collections.Generic;

namespace AltaLio
{
    public class ApiErrorClassifier : IApiErrorClassifier
    {
        private SortedSet<APIError> _warnings;
        private SortedSet<APIError> _generationStoppers;
        /// <summary>
        /// Both sets must be filled here before any query runs, because the lookup methods use the
        /// fields directly and would fail on a null set.
        /// </summary>
        public ApiErrorClassifier()
        {
            InitWarnings();
            InitGenerationStoppers();
        }

        public bool IsWarning(APIError erroCode)
        {
            return _warnings.Contains(erroCode);
        }

        /// <summary>
        /// For example, PROCESSING_INSTRUCTION gives false because it is the trace code,
        /// MACRO_COLLISION gives false because it is a warning, and PAGE_NOT_FOUND gives true
        /// because it is neither.
        /// </summary>
        public bool IsError(APIError erroCode)
        {
            var result = !_warnings.Contains(erroCode)
                         && !IsTrace(erroCode);
            return result;
        }

        public bool IsGenerationStopper(APIError erroCode)
        {
            return _generationStoppers.Contains(erroCode);
        }

        public bool IsTrace(APIError errorCode)
        {
            var result = errorCode == APIError.PROCESSING_INSTRUCTION;
            return result;
        }

        /// <summary>
        /// A SortedSet keeps the codes in the order of their underlying enum values, and Contains
        /// searches it by comparison.
        /// </summary>
        private void InitWarnings()
        {
            _warnings = new SortedSet<APIError>
                            {
                                APIError.INSTALLATIONSPACE_OVERWRITTEN,
                                APIError.RAIL_IS_NOT_GENERATED_PLACEABLE_FUNCTIONS_ARE_NOT_SPECIFIED,
                                APIError.RAIL_LENGTH_NOT_ENOUGH,
                                APIError.RAIL_IS_DIAGONAL,
                                APIError.GRAPHICAL_MATE_POSITION_NOT_INLINE,
                                APIError.COMPONENT_WITH_GRAPHICAL_MATE_OUTSIDE_RAIL,
                                APIError.CANNOT_CREATE_COMPONENT_WITH_MATE,
                                APIError.PLACEABLE_FUNCTION_NOT_FOUND,
                                APIError.MACRO_COLLISION,
                                APIError.MACRO_FILE_NOT_FOUND
                            };
        }

        private void InitGenerationStoppers()
        {
            _generationStoppers = new SortedSet<APIError>
            {
                APIError.PROJECT_INCOMPATIBLE,
                APIError.PROJECT_UPGRADE_FAILED,
                APIError.PROJECT_NOT_OPEN,
                APIError.PROJECT_LOCKED_BY,
                APIError.PROJECT_LOCKED,
                APIError.API_EXCEPTION,
                APIError.PROJECT_NEEDS_UPGRADE,
                APIError.INVALID_PROJECT_HIERARCHY,
                APIError.INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT,
                APIError.INVALID_PROJECT_HIERARCHY_PLANT,
                APIError.INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION,
                APIError.INVALID_PROJECT_HIERARCHY_LOCATION,
                APIError.INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER,
                APIError.INVALID_PROJECT_HIERARCHY_DOCTYPE,
                APIError.INVALID_PROJECT_HIERARCHY_USERDEFINED,
                APIError.INVALID_PROJECT_HIERARCHY_COUNTER,
            };
        }

        /// <summary>
        /// Returns a new list, so a subclass can change it without touching the classifier's set.
        /// The items come in enum-value order.
        /// </summary>
        protected List<APIError> GetListOfWarnings()
        {
            return new List<APIError>(_warnings);
        }

        protected List<APIError> GetListOfGenerationStoppers()
        {
            return new List<APIError>(_generationStoppers);
        }
    }
}
