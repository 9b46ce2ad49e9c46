/*
 * Exposes the strings held by the static Resources type through instance properties of
 * ResourceStrings. Each string property has only a getter, which reads the Resources member of the
 * same name every time it is called. Nothing is cached or substituted here, so the result is
 * whatever Resources yields at that moment. Culture reads and writes Resources.Culture directly,
 * which makes the culture shared state: setting it through any instance changes it for every other
 * instance and for code that uses Resources directly. Callers should set Culture before reading
 * the strings, because a string a caller has already read and kept is not updated by a later
 * Culture change.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace VelmeRia
{
  /// <summary>
  /// Has no fields of its own, so every instance behaves the same and they all read the same
  /// Resources members.
  /// </summary>
  public class ResourceStrings
  {
    /// <summary>
    /// EditorBrowsableState.Advanced only hides Culture from code completion in editors set to hide
    /// advanced members. It does not change how the property behaves at run time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public CultureInfo Culture
    {
      // Returns Resources.Culture as it currently stands, including any value set through another
      // instance or directly on Resources.
      get
      {
        return Resources.Culture;
      }
      // Writes straight through to Resources.Culture, so the change applies to that type as a
      // whole, not just to this instance. No check is made on the value here, so whatever
      // Resources does with null or an unusual culture applies unchanged.
      set
      {
        Resources.Culture = value;
      }
    }
    /// <summary>
    /// This is a separate key from IDS_EECONE_DUPLICATE_VARIABLE further down. Each property
    /// forwards to its own Resources member, so changing one text leaves the other as it was.
    /// </summary>
    public string DUPLICATE_VARIABLE
    {
      get
      {
        return Resources.DUPLICATE_VARIABLE;
      }
    }
    public string EMPTY_PROPERTY
    {
      get
      {
        return Resources.EMPTY_PROPERTY;
      }
    }
    public string GENERAL_ERROR
    {
      get
      {
        return Resources.GENERAL_ERROR;
      }
    }
    /// <summary>
    /// Every property from here to the end follows the same pattern: a getter only, reading the
    /// same-named Resources member on each access. A new property needs a member of that exact name
    /// on Resources or the file will not compile. Removing or renaming a property breaks any caller
    /// that still uses the old name.
    /// </summary>
    public string IDS_EC_CREATE_PROJECT
    {
      get
      {
        return Resources.IDS_EC_CREATE_PROJECT;
      }
    }
    public string IDS_EC_DELETE_PROJECT
    {
      get
      {
        return Resources.IDS_EC_DELETE_PROJECT;
      }
    }
    public string IDS_EC_EXECUTE_SCRIPT
    {
      get
      {
        return Resources.IDS_EC_EXECUTE_SCRIPT;
      }
    }
    public string IDS_EC_EXTRACT_MACRO
    {
      get
      {
        return Resources.IDS_EC_EXTRACT_MACRO;
      }
    }
    public string IDS_EC_GENERATE_REPORTS
    {
      get
      {
        return Resources.IDS_EC_GENERATE_REPORTS;
      }
    }
    public string IDS_EC_GET_MACRO_PREVIEW
    {
      get
      {
        return Resources.IDS_EC_GET_MACRO_PREVIEW;
      }
    }
    public string IDS_EC_INSERT_FUNCTION3D
    {
      get
      {
        return Resources.IDS_EC_INSERT_FUNCTION3D;
      }
    }
    public string IDS_EC_INSERT_INSTALLATIONSPACE
    {
      get
      {
        return Resources.IDS_EC_INSERT_INSTALLATIONSPACE;
      }
    }
    public string IDS_EC_INSERT_MACRO
    {
      get
      {
        return Resources.IDS_EC_INSERT_MACRO;
      }
    }
    public string IDS_EC_INSERT_PLANE
    {
      get
      {
        return Resources.IDS_EC_INSERT_PLANE;
      }
    }
    public string IDS_EC_OPEN_PROJECT
    {
      get
      {
        return Resources.IDS_EC_OPEN_PROJECT;
      }
    }
    public string IDS_EC_PROGRESSTITLE
    {
      get
      {
        return Resources.IDS_EC_PROGRESSTITLE;
      }
    }
    public string IDS_EC_QUERY_MACRO
    {
      get
      {
        return Resources.IDS_EC_QUERY_MACRO;
      }
    }
    public string IDS_EC_SAVE_MACRO
    {
      get
      {
        return Resources.IDS_EC_SAVE_MACRO;
      }
    }
    /// <summary>
    /// Several keys in this block have a counterpart under the IDS_SYSERR_EC_ prefix further down,
    /// for example API_EXCEPTION, PROJECT_NOT_OPEN, PAGE_OVERWRITTEN, RECORD_NOT_FOUND,
    /// TYPE_MISMATCH, VARIABLE_MISSING and WM_VARIANT_NOT_FOUND. Each pair is two distinct
    /// Resources members, and this class does not link them in any way.
    /// </summary>
    public string IDS_EECONE_ACTION_TEXT_MODE
    {
      get
      {
        return Resources.IDS_EECONE_ACTION_TEXT_MODE;
      }
    }
    public string IDS_EECONE_ACTION_TEXT_REMOVE_PAGE
    {
      get
      {
        return Resources.IDS_EECONE_ACTION_TEXT_REMOVE_PAGE;
      }
    }
    public string IDS_EECONE_ACTION_TEXT_REPORTS
    {
      get
      {
        return Resources.IDS_EECONE_ACTION_TEXT_REPORTS;
      }
    }
    public string IDS_EECONE_ACTION_TEXT_SCRIPT
    {
      get
      {
        return Resources.IDS_EECONE_ACTION_TEXT_SCRIPT;
      }
    }
    public string IDS_EECONE_API_EXCEPTION
    {
      get
      {
        return Resources.IDS_EECONE_API_EXCEPTION;
      }
    }
    public string IDS_EECONE_ARTICLE_REF_INVALID
    {
      get
      {
        return Resources.IDS_EECONE_ARTICLE_REF_INVALID;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_ERROR_CALCULATING
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_ERROR_CALCULATING;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_ERROR_PLACING
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_ERROR_PLACING;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_ERROR_SNAPING
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_ERROR_SNAPING;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_FOR_RAIL_WITH_MATE_DEFAULT_MATE_WILL_BE_USED
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_FOR_RAIL_WITH_MATE_DEFAULT_MATE_WILL_BE_USED;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_UNABLE_CALCULATE
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_UNABLE_CALCULATE;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_UNKNOW_SOURCE_MATE
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_UNKNOW_SOURCE_MATE;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_WITH_MATE
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_WITH_MATE;
      }
    }
    public string IDS_EECONE_CANNOT_CREATE_COMPONENT_WITH_MATE_DEFAULT_MATE_WILL_BE_USED
    {
      get
      {
        return Resources.IDS_EECONE_CANNOT_CREATE_COMPONENT_WITH_MATE_DEFAULT_MATE_WILL_BE_USED;
      }
    }
    public string IDS_EECONE_COULD_NOT_PLACE_ALL_FUNCTIONS
    {
      get
      {
        return Resources.IDS_EECONE_COULD_NOT_PLACE_ALL_FUNCTIONS;
      }
    }
    public string IDS_EECONE_CREATING_LAYOUTSPACE
    {
      get
      {
        return Resources.IDS_EECONE_CREATING_LAYOUTSPACE;
      }
    }
    /// <summary>
    /// Counterpart of DUPLICATE_VARIABLE at the top; the two properties read different Resources
    /// members.
    /// </summary>
    public string IDS_EECONE_DUPLICATE_VARIABLE
    {
      get
      {
        return Resources.IDS_EECONE_DUPLICATE_VARIABLE;
      }
    }
    public string IDS_EECONE_DUPLICATED_MP_NAME
    {
      get
      {
        return Resources.IDS_EECONE_DUPLICATED_MP_NAME;
      }
    }
    public string IDS_EECONE_DUPLICATED_PARTREF_VARIABLE
    {
      get
      {
        return Resources.IDS_EECONE_DUPLICATED_PARTREF_VARIABLE;
      }
    }
    public string IDS_EECONE_DUPLICATED_PARTREF_VARIABLE_IN_MACRO
    {
      get
      {
        return Resources.IDS_EECONE_DUPLICATED_PARTREF_VARIABLE_IN_MACRO;
      }
    }
    public string IDS_EECONE_DUPLICATED_PH_NAME
    {
      get
      {
        return Resources.IDS_EECONE_DUPLICATED_PH_NAME;
      }
    }
    public string IDS_EECONE_DUPLICATED_RAIL_NAME
    {
      get
      {
        return Resources.IDS_EECONE_DUPLICATED_RAIL_NAME;
      }
    }
    public string IDS_EECONE_GENERATION_WAS_CANCELLED_ON_FIRST_ERROR
    {
      get
      {
        return Resources.IDS_EECONE_GENERATION_WAS_CANCELLED_ON_FIRST_ERROR;
      }
    }
    public string IDS_EECONE_GRAPHICAL_MATE_NOT_INLINE
    {
      get
      {
        return Resources.IDS_EECONE_GRAPHICAL_MATE_NOT_INLINE;
      }
    }
    public string IDS_EECONE_GRAPHICAL_MATE_OUTSIDE_RAIL
    {
      get
      {
        return Resources.IDS_EECONE_GRAPHICAL_MATE_OUTSIDE_RAIL;
      }
    }
    public string IDS_EECONE_INSERTING_ARTICLE_ON_MOUNTINGPOINT
    {
      get
      {
        return Resources.IDS_EECONE_INSERTING_ARTICLE_ON_MOUNTINGPOINT;
      }
    }
    public string IDS_EECONE_INSERTING_ARTICLE_ON_RAILS
    {
      get
      {
        return Resources.IDS_EECONE_INSERTING_ARTICLE_ON_RAILS;
      }
    }
    public string IDS_EECONE_INSERTING_MACRO
    {
      get
      {
        return Resources.IDS_EECONE_INSERTING_MACRO;
      }
    }
    public string IDS_EECONE_INVALID_PAGE_NAME
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PAGE_NAME;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_COUNTER
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_COUNTER;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_DOCTYPE
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_DOCTYPE;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_FUNCTIONALASSIGNMENT;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_INSTALLATIONNUMBER;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_LOCATION
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_LOCATION;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_PLACEOFINSTALLATION;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_PLANT
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_PLANT;
      }
    }
    public string IDS_EECONE_INVALID_PROJECT_HIERARCHY_USERDEFINED
    {
      get
      {
        return Resources.IDS_EECONE_INVALID_PROJECT_HIERARCHY_USERDEFINED;
      }
    }
    public string IDS_EECONE_LADDER_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_LADDER_NOT_FOUND;
      }
    }
    public string IDS_EECONE_LAYOUTSPACENAME_IS_EMPTY
    {
      get
      {
        return Resources.IDS_EECONE_LAYOUTSPACENAME_IS_EMPTY;
      }
    }
    public string IDS_EECONE_MACRO_COLLISION
    {
      get
      {
        return Resources.IDS_EECONE_MACRO_COLLISION;
      }
    }
    public string IDS_EECONE_MACRO_FILE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_MACRO_FILE_NOT_FOUND;
      }
    }
    public string IDS_EECONE_MACRO_WITHOUT_PLANE
    {
      get
      {
        return Resources.IDS_EECONE_MACRO_WITHOUT_PLANE;
      }
    }
    public string IDS_EECONE_MISSING_MESSAGE_FORMAT_PARAMETER
    {
      get
      {
        return Resources.IDS_EECONE_MISSING_MESSAGE_FORMAT_PARAMETER;
      }
    }
    public string IDS_EECONE_MP_WITHOUT_NAME
    {
      get
      {
        return Resources.IDS_EECONE_MP_WITHOUT_NAME;
      }
    }
    public string IDS_EECONE_NUMERICAL_VALUE_EXPECTED
    {
      get
      {
        return Resources.IDS_EECONE_NUMERICAL_VALUE_EXPECTED;
      }
    }
    public string IDS_EECONE_PAGE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_PAGE_NOT_FOUND;
      }
    }
    public string IDS_EECONE_PAGE_OVERWRITTEN
    {
      get
      {
        return Resources.IDS_EECONE_PAGE_OVERWRITTEN;
      }
    }
    public string IDS_EECONE_PAGENAME_CONFLICT
    {
      get
      {
        return Resources.IDS_EECONE_PAGENAME_CONFLICT;
      }
    }
    public string IDS_EECONE_PLACEABLE_FUNCTION_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_PLACEABLE_FUNCTION_NOT_FOUND;
      }
    }
    public string IDS_EECONE_PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME
    {
      get
      {
        return Resources.IDS_EECONE_PLACEHOLDER_DOES_NOT_CONTAIN_VALUESET_WITH_NAME;
      }
    }
    /// <summary>
    /// Paired with IDS_SYSERR_EC_PLACEHOLDER_NAME_FORMAT. The value is returned exactly as
    /// Resources supplies it, so any formatting a caller does with it happens outside this class.
    /// </summary>
    public string IDS_EECONE_PLACEHOLDER_NAME_FORMAT
    {
      get
      {
        return Resources.IDS_EECONE_PLACEHOLDER_NAME_FORMAT;
      }
    }
    public string IDS_EECONE_PM_DUPLICATED_PH_NAME
    {
      get
      {
        return Resources.IDS_EECONE_PM_DUPLICATED_PH_NAME;
      }
    }
    public string IDS_EECONE_PROJECT_INCOMPATIBLE
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_INCOMPATIBLE;
      }
    }
    public string IDS_EECONE_PROJECT_LOCKED
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_LOCKED;
      }
    }
    public string IDS_EECONE_PROJECT_LOCKED_BY
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_LOCKED_BY;
      }
    }
    public string IDS_EECONE_PROJECT_NEEDS_UPGRADE
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_NEEDS_UPGRADE;
      }
    }
    public string IDS_EECONE_PROJECT_NOT_OPEN
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_NOT_OPEN;
      }
    }
    /// <summary>
    /// Has a twin, IDS_SYSERR_EC_PROJECT_PROPERTY_OUT_OF_BOUNDS; both names must stay in step with
    /// their own Resources members.
    /// </summary>
    public string IDS_EECONE_PROJECT_PROPERTY_OUT_OF_BOUNDS
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_PROPERTY_OUT_OF_BOUNDS;
      }
    }
    public string IDS_EECONE_PROJECT_UPGRADE_FAILED
    {
      get
      {
        return Resources.IDS_EECONE_PROJECT_UPGRADE_FAILED;
      }
    }
    public string IDS_EECONE_RAIL_AND_MP_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_RAIL_AND_MP_NOT_FOUND;
      }
    }
    public string IDS_EECONE_RAIL_IS_DIAGONAL
    {
      get
      {
        return Resources.IDS_EECONE_RAIL_IS_DIAGONAL;
      }
    }
    public string IDS_EECONE_RAIL_IS_NOT_GENERATED_PLACEABLE_FUNCTIONS_ARE_NOT_SPECIFIED
    {
      get
      {
        return Resources.IDS_EECONE_RAIL_IS_NOT_GENERATED_PLACEABLE_FUNCTIONS_ARE_NOT_SPECIFIED;
      }
    }
    public string IDS_EECONE_RAIL_LENGTH_NOT_ENOUGH
    {
      get
      {
        return Resources.IDS_EECONE_RAIL_LENGTH_NOT_ENOUGH;
      }
    }
    public string IDS_EECONE_RAIL_WITHOUT_NAME
    {
      get
      {
        return Resources.IDS_EECONE_RAIL_WITHOUT_NAME;
      }
    }
    public string IDS_EECONE_RECORD_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_RECORD_NOT_FOUND;
      }
    }
    public string IDS_EECONE_SCRIPT_EXECUTION_FAILED
    {
      get
      {
        return Resources.IDS_EECONE_SCRIPT_EXECUTION_FAILED;
      }
    }
    public string IDS_EECONE_SCRIPT_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_SCRIPT_NOT_FOUND;
      }
    }
    public string IDS_EECONE_TYPE_MISMATCH
    {
      get
      {
        return Resources.IDS_EECONE_TYPE_MISMATCH;
      }
    }
    public string IDS_EECONE_VARIABLE_MISSING
    {
      get
      {
        return Resources.IDS_EECONE_VARIABLE_MISSING;
      }
    }
    public string IDS_EECONE_VARIABLE_MISSING_IN_TYPICAL
    {
      get
      {
        return Resources.IDS_EECONE_VARIABLE_MISSING_IN_TYPICAL;
      }
    }
    public string IDS_EECONE_WM_DUPLICATED_PH_NAME
    {
      get
      {
        return Resources.IDS_EECONE_WM_DUPLICATED_PH_NAME;
      }
    }
    public string IDS_EECONE_WM_LADDER_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_WM_LADDER_NOT_FOUND;
      }
    }
    public string IDS_EECONE_WM_VARIANT_NOT_FOUND
    {
      get
      {
        return Resources.IDS_EECONE_WM_VARIANT_NOT_FOUND;
      }
    }
    /// <summary>
    /// The IDS_SYSERR_EC_ keys start here. Because every getter names its Resources member
    /// explicitly, the order of the members has no effect on which string is returned.
    /// </summary>
    public string IDS_SYSERR_EC_ANCHOR_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_ANCHOR_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_API_EXCEPTION
    {
      get
      {
        return Resources.IDS_SYSERR_EC_API_EXCEPTION;
      }
    }
    public string IDS_SYSERR_EC_ARTICLE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_ARTICLE_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_CABINETPART_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_CABINETPART_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_CUSTOM_ERROR
    {
      get
      {
        return Resources.IDS_SYSERR_EC_CUSTOM_ERROR;
      }
    }
    public string IDS_SYSERR_EC_DUPLICATE_PLUG
    {
      get
      {
        return Resources.IDS_SYSERR_EC_DUPLICATE_PLUG;
      }
    }
    public string IDS_SYSERR_EC_DUPLICATE_SOCKET
    {
      get
      {
        return Resources.IDS_SYSERR_EC_DUPLICATE_SOCKET;
      }
    }
    public string IDS_SYSERR_EC_DUPLICATE_SOCKET_VALUE
    {
      get
      {
        return Resources.IDS_SYSERR_EC_DUPLICATE_SOCKET_VALUE;
      }
    }
    public string IDS_SYSERR_EC_ECFILE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_ECFILE_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_LAYOUTSPACE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_LAYOUTSPACE_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_NOLICENSE
    {
      get
      {
        return Resources.IDS_SYSERR_EC_NOLICENSE;
      }
    }
    public string IDS_SYSERR_EC_PAGE_OVERWRITTEN
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PAGE_OVERWRITTEN;
      }
    }
    public string IDS_SYSERR_EC_PLACEHOLDER_NAME_FORMAT
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PLACEHOLDER_NAME_FORMAT;
      }
    }
    public string IDS_SYSERR_EC_PLANE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PLANE_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_PLUG_SOCKET_MISMATCH
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PLUG_SOCKET_MISMATCH;
      }
    }
    public string IDS_SYSERR_EC_PM_PAGE_OUT_OF_RANGE
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PM_PAGE_OUT_OF_RANGE;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_MACROTYPE_REQUIRED
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_MACROTYPE_REQUIRED;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_NOT_OPEN
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_NOT_OPEN;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_PROPERTY_INDEX_GIVEN
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_PROPERTY_INDEX_GIVEN;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_PROPERTY_INDEX_MISSING
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_PROPERTY_INDEX_MISSING;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_PROPERTY_NOT_SET
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_PROPERTY_NOT_SET;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_PROPERTY_OUT_OF_BOUNDS
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_PROPERTY_OUT_OF_BOUNDS;
      }
    }
    /// <summary>
    /// This property sits out of alphabetical order among its neighbours. That is harmless, since
    /// the lookup depends only on the member name.
    /// </summary>
    public string IDS_SYSERR_EC_PROJECT_PROPERTY_INCORRECT_NAME
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_PROPERTY_INCORRECT_NAME;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_STRUCTURE_FAILED_TO_SET
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_STRUCTURE_FAILED_TO_SET;
      }
    }
    public string IDS_SYSERR_EC_PROJECT_TEMPLATE_INCOMPATIBLE
    {
      get
      {
        return Resources.IDS_SYSERR_EC_PROJECT_TEMPLATE_INCOMPATIBLE;
      }
    }
    public string IDS_SYSERR_EC_RECORD_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_RECORD_NOT_FOUND;
      }
    }
    public string IDS_SYSERR_EC_TYPE_MISMATCH
    {
      get
      {
        return Resources.IDS_SYSERR_EC_TYPE_MISMATCH;
      }
    }
    public string IDS_SYSERR_EC_VARIABLE_MISSING
    {
      get
      {
        return Resources.IDS_SYSERR_EC_VARIABLE_MISSING;
      }
    }
    public string IDS_SYSERR_EC_WM_PAGE_OUT_OF_RANGE
    {
      get
      {
        return Resources.IDS_SYSERR_EC_WM_PAGE_OUT_OF_RANGE;
      }
    }
    public string IDS_SYSERR_EC_WM_VARIANT_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_EC_WM_VARIANT_NOT_FOUND;
      }
    }
    /// <summary>
    /// Uses the ECONE spelling rather than EC, so it reads a different Resources member from the
    /// IDS_SYSERR_EC_ entries above. Its counterpart is IDS_EECONE_PAGE_NOT_FOUND.
    /// </summary>
    public string IDS_SYSERR_ECONE_PAGE_NOT_FOUND
    {
      get
      {
        return Resources.IDS_SYSERR_ECONE_PAGE_NOT_FOUND;
      }
    }
    /// <summary>
    /// Keys without an IDS_ prefix continue here. In ordinal order "IDS_" sorts before "INIT", so
    /// this group follows on from DUPLICATE_VARIABLE, EMPTY_PROPERTY and GENERAL_ERROR at the top.
    /// </summary>
    public string INIT_FAILED
    {
      get
      {
        return Resources.INIT_FAILED;
      }
    }
    public string INSTALLATIONSPACE_OVERWRITTEN
    {
      get
      {
        return Resources.INSTALLATIONSPACE_OVERWRITTEN;
      }
    }
    public string MATE_SRC_NOT_FOUND
    {
      get
      {
        return Resources.MATE_SRC_NOT_FOUND;
      }
    }
    public string MATE_TARGET_NOT_FOUND
    {
      get
      {
        return Resources.MATE_TARGET_NOT_FOUND;
      }
    }
    public string MATES_MISMATCH
    {
      get
      {
        return Resources.MATES_MISMATCH;
      }
    }
    public string MATES_MISSING
    {
      get
      {
        return Resources.MATES_MISSING;
      }
    }
    public string MISSING_DATA
    {
      get
      {
        return Resources.MISSING_DATA;
      }
    }
    public string NO_RAIL_ROT
    {
      get
      {
        return Resources.NO_RAIL_ROT;
      }
    }
    public string NOT_SUPPORTED
    {
      get
      {
        return Resources.NOT_SUPPORTED;
      }
    }
    public string PLACEHOLDER_OVERRIDES
    {
      get
      {
        return Resources.PLACEHOLDER_OVERRIDES;
      }
    }
    public string PROJECT_STRUCTURE_INCONSISTENT
    {
      get
      {
        return Resources.PROJECT_STRUCTURE_INCONSISTENT;
      }
    }
    public string PROJECT_STRUCTURE_LOCATION_FAILED
    {
      get
      {
        return Resources.PROJECT_STRUCTURE_LOCATION_FAILED;
      }
    }
    public string SHUTDOWN_FAILED
    {
      get
      {
        return Resources.SHUTDOWN_FAILED;
      }
    }
    public string SM_REPTYPE_NOT_SUPPORTED
    {
      get
      {
        return Resources.SM_REPTYPE_NOT_SUPPORTED;
      }
    }
    /// <summary>
    /// The properties from here to the end do not follow the alphabetical order used above. Their
    /// placement changes nothing, because each still forwards to its own Resources member.
    /// </summary>
    public string IDS_DRILLING_PATTERN_VARIANT_NOT_FOUND
    {
      get
      {
        return Resources.IDS_DRILLING_PATTERN_VARIANT_NOT_FOUND;
      }
    }
    public string IDS_DRILLING_PATTERN_NOT_FOUND
    {
      get
      {
        return Resources.IDS_DRILLING_PATTERN_NOT_FOUND;
      }
    }
    public string IDS_EECONE_PAGE_IS_PROTECTED
    {
      get
      {
        return Resources.IDS_EECONE_PAGE_IS_PROTECTED;
      }
    }
    public string IDS_ERROR_WM_NO_OBJECT_INSERTED
    {
      get
      {
        return Resources.IDS_ERROR_WM_NO_OBJECT_INSERTED;
      }
    }
    /// <summary>
    /// MATE_MARKER_MISSING and MATE_MARKER_NOT_CORRECT below are separate keys, read independently.
    /// </summary>
    public string MATE_MARKER_MISSING
    {
      get
      {
        return Resources.MATE_MARKER_MISSING;
      }
    }
    public string INVALID_PARAMETER
    {
      get
      {
        return Resources.INVALID_PARAMETER;
      }
    }
    public string MATE_MARKER_NOT_CORRECT
    {
      get
      {
        // Like every property above, this returns what Resources.MATE_MARKER_NOT_CORRECT yields at
        // the moment of the call, after any earlier change to Culture.
        return Resources.MATE_MARKER_NOT_CORRECT;
      }
    }
  }
}
