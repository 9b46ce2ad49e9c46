using System;

namespace AltaLio
{    
    // Enum IDs MUST match tcpgenerator_api.h IDs, int_type, long
    /// <summary>
    /// Seznam kodu chyb.
    /// </summary>
    public enum APIError
    {
        DUPLICATE_VARIABLE = 0,                     // PH doesn't have unique name
        DUPLICATE_PLUG,                             // Plug name is not unique
        DUPLICATE_SOCKET,                           // Socket name is not unique
        DUPLICATE_SOCKET_VALUE,                     // Two macros attached to the same mate
        PLACEHOLDER_OVERRIDES,                      // Placeholder of the same name has different type (Macro parameter vs. variable)
        TYPE_MISMATCH,                              // Type of (forced) column set dows not match with current type
        RECORD_NOT_FOUND,                           // Lookup failed
        PLACEHOLDER_NAME_FORMAT,                    // Invalid placeholder identifier
        VARIABLE_MISSING,
        INIT_FAILED,                                // Automation API has failed to initialize
        SHUTDOWN_FAILED,                            // Shut down failed
        PLUG_SOCKET_MISMATCH,                       // Number of plugs and sockets mismatch
        PROJECT_TEMPLATE_INCOMPATIBLE,              // Unsupported selection of project template
        PROJECT_MACROTYPE_REQUIRED,                 // Macro type has to be set if using project in multi-project
        PROJECT_PROPERTY_NOT_SET,                   // Command has failed to set a project property
        PROJECT_PROPERTY_OUT_OF_BOUNDS,             // Command has failed to set a project property
        PROJECT_PROPERTY_INDEX_MISSING,             // Command has failed to set a project property
        PROJECT_PROPERTY_INDEX_GIVEN,               // Command has failed to set a project property
        PROJECT_NOT_OPEN,
        PROJECT_STRUCTURE_FAILED_TO_SET,            // Failed to create project wihch structure
        PROJECT_STRUCTURE_LOCATION_FAILED,          // Failed to move root pages to a given folder
        PROJECT_STRUCTURE_INCONSISTENT,             // Project structure is not valid
        PAGE_OVERWRITTEN,                           // Trying to overwrite an existing page
        WM_PAGE_OUT_OF_RANGE,                       // WM out of range
        WM_VARIANT_NOT_FOUND,                       // WM variant out of range
        PM_PAGE_OUT_OF_RANGE,                       // PM out of range
        SM_REPTYPE_NOT_SUPPORTED,                   // Unsupported SM report type
        NOT_SUPPORTED,                              // Trying to set unsupported attribute combination
        NO_RAIL_ROT,                                // Rotation by rail is not zero
        MATE_SRC_NOT_FOUND,                         // Could not find source mate coordinates
        MATE_TARGET_NOT_FOUND,                           // Could not find target mate coordinates
        MATES_MISMATCH,                             // Number of source/target mates does not match
        MATES_MISSING,                              // Missing source/target mates
        MISSING_DATA,                               // Missing mandatory data
        INSTALLATIONSPACE_OVERWRITTEN,              // Setting a new Installation Space will remove the content and object reference of the previous one
        PLANE_NOT_FOUND,                            // Cabinet plane not found
        CABINETPART_NOT_FOUND,                      // Cabinet part not found
        ANCHOR_NOT_FOUND,                           // Installation anchor not found
        EMPTY_PROPERTY,                             // Empty property value
        ARTICLE_NOT_FOUND,                          // Device component not found

        API_EXCEPTION,                              // Command has thrown an unhandled exception
        PROJECT_PROPERTY_INCORRECT_NAME,            // Project property name does not match does not exist or is wrong
        MATE_MARKER_MISSING,                        // Graphical mate does not exist in the PH
        INVALID_PARAMETER,
        CUSTOM_ERROR,
        PAGENAME_CONFLICT,                          // page name with the same signature already exists in the project
        PAGE_NOT_FOUND,
        PM_DUPLICATED_PH_NAME,                      //Two independent device macros have placeholders with the same name => can't pass both values
        PROJECT_INCOMPATIBLE,                       // unable to work with a macro project
        PROJECT_LOCKED_BY,                          // The project is locked by other user
        PROJECT_LOCKED,                             // The project is locked and MARKASDELETED could'n be removed
        PROJECT_UPGRADE_FAILED,                     // Upgrading the project has failed
        WM_DUPLICATED_PH_NAME,                      // When inserting a wiring macro python script has passed two parameters with the same name to the cabinet layout macro
        WM_LADDER_NOT_FOUND,                        // Wiring macro insertion failed because the Eplan has not found ladder layout
        DUPLICATED_PH_NAME,                         // General error code for any interface in the client library (PM/WM/DM)
        NUMERICAL_VALUE_EXPECTED,                   // A string value was specified whereas numeric was expected
        SCRIPT_NOT_FOUND,                           // Client-side error when a python code has failed to be found
        SCRIPT_EXECUTION_FAILED,                    // Client-side error when a python code has failed to execute
        PROJECT_NEEDS_UPGRADE,                      // Project template (Eplan version) does not match with Generator Enterprise version
        DUPLICATED_PARTREF_VARIABLE,                // Two functions in MP sequence have the same part reference forced
        PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME,   //When requested a variable where the valueSet which doesn't exists
        
        DUPLICATED_PARTREF_VARIABLE_IN_MACRO,       // Two functions in a macro have the same part reference forced
        LAYOUTSPACENAME_IS_EMPTY,                   // Layout space name is empty via the InputVariable
        ARTICLE_REF_INVALID,                        //Invalid part reference format;
        RAIL_IS_NOT_GENERATED_PLACEABLE_FUNCTIONS_ARE_NOT_SPECIFIED,
        RAIL_LENGTH_NOT_ENOUGH,                     // Rail with the length 0 		
        RAIL_IS_DIAGONAL,                           // Rail is diagonal
        RAIL_AND_MP_NOT_FOUND,                      // Rail and Mout's plate not found
        RAIL_WITHOUT_NAME,                          // insertions can't work without ASSIGNMENT,rail name
        DUPLICATED_RAIL_NAME,                       // It's not possible to import via XML, because 2 or more rail has the same name (XML cannot not do that)       
        DUPLICATED_MP_NAME,                         // It's not possible to import via XML, because 2 or more Mout Plate has the same name (XML cannot not do that)
        MP_WITHOUT_NAME,                            // Mout plate without MPLACEMENT name		
        MACRO_WITHOUT_PLANE,                        // Macro does not have a plate in WM => can't be inserted
        CANNOT_CREATE_COMPONENT,                    // Unable to create component 
        CANNOT_CREATE_COMPONENT_ERROR_CALCULATING,  // Error calculating position, unable to create component 
        CANNOT_CREATE_COMPONENT_ERROR_PLACING,      // Error placing component, unable to create component
        CANNOT_CREATE_COMPONENT_ERROR_SNAPING,      // Error snaping component, unable to create component
        CANNOT_CREATE_COMPONENT_UNABLE_CALCULATE,   // Unable to calculate component position, unable to create component                
        CANNOT_CREATE_COMPONENT_UNKNOW_SOURCE_MATE, // Unknown source mate setting, unable to create component
        CANNOT_CREATE_COMPONENT_WITH_MATE,          // Unable to create component when using mate, Unable to create component              
        INVALID_PROJECT_HIERARCHY,                  // Generic error when the Invalid generator project hierarchy.
        INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT,
        INVALID_PROJECT_HIERARCHY_PLANT,
        INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION,
        INVALID_PROJECT_HIERARCHY_LOCATION,
        INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER,
        INVALID_PROJECT_HIERARCHY_DOCTYPE,
        INVALID_PROJECT_HIERARCHY_USERDEFINED,
        INVALID_PROJECT_HIERARCHY_COUNTER,
        GRAPHICAL_MATE_POSITION_NOT_INLINE,            
        COMPONENT_WITH_GRAPHICAL_MATE_OUTSIDE_RAIL, // When using graphical mate, the Assignment should be placed inside a created rail.	
        WM_ERROR_WHILE_INSERTING,                   // There were problems when inserting an Object (object is returned but empty) - see error message
        PLACEABLE_FUNCTION_NOT_FOUND,               // Could not find the placable function
        MACRO_FILE_NOT_FOUND,                       // Could not find the macro file
        INVALID_PAGE_NAME,                          // Page name not provided
        GENERATION_WAS_CANCELLED_ON_FIRST_ERROR,    // Generation stopped because of FailFast is active
        NOT_SUPPORTED_ECINSTRUCTIONS_FORMAT,
        PROCESSING_INSTRUCTION,
        MACRO_COLLISION,                            // Macro name appears in both macro folder and project
        DRILLING_PATTERN_VARIANT_NOT_FOUND,         // Drilling pattern that belongs to drilling direction can not be found 
        DRILLING_PATTERN_NOT_FOUND,         // Drilling pattern can not be found 
        INSERTION_TYPE_COLLISION,                   // Two instructions of different insertion type collide
        PAGE_IS_PROTECTED,
        ERROR_WM_NO_OBJECT_INSERTED = 103,
    }

    public interface IApiErrorClassifier
    {
        bool IsWarning(APIError erroCode);
        bool IsError(APIError erroCode);
        bool IsGenerationStopper(APIError erroCode);
        bool IsTrace(APIError erroCode);
    }

    public interface IGenerationInfoManager
    {
        void AddMessage(APIError errorCode, params string[] args);
        string TypicalLogFolder { get; set; }
        string Source { get; set; }
        Quadato.DorvaLix.Base.MessageLevel GetMessageLevel(APIError errorCode);

    }

    //tcpgenerator_api.h
    public enum LogLevel
    {
        NoMessages = 0,
        Messages = 1,
        Warnings = 2,
        Errors = 3,
    }

    //tcpgenerator_api.h
    public enum MessageType
    {
        ERROR = 0x00000000,
        WARNING = 0x00000001,
        MESSAGE = 0x00000002
    }

    public enum MeasuringUnit
    {
        mm = 0,
        inch = 1
    }

    /// <summary>
    /// Interface for log messages.
    /// </summary>
    public interface IInfo
    {
        /// <summary>
        /// Adds message in a specified issue order to the queue and attaches the reference of an object. 
        /// All messages are queued and displayed at the end of the processing with respect to the selected level of verbosity.
        /// </summary>
        /// <param name="code">Eplan error code.</param>
        /// <param name="formattedMessage">Preformatted error text (in case the Code alone is not enough).</param>
        /// <param name="messageType">Message type.</param>
        void add(APIError code, string formattedMessage, MessageType messageType = MessageType.ERROR);
    }

    /// <summary>
    /// Interface for log messages.
    /// </summary>
    public interface IInfoManagerSettings
    {
        /// <summary>
        /// Create a new dialog or stop at first error
        /// </summary>
        bool BreakOnErrors { get; }

        /// <summary>
        /// Errors and warnings filter
        /// </summary>
        LogLevel LogLevel { get; }

        /// <summary>
        /// Shows log dialog at the end
        /// </summary>
        bool ShowLog { get; }
    }

}
