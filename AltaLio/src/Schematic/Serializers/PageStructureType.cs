/*
 * Page structure attached to an instruction: seven structure fields plus a page name, all empty
 * after construction. Each structure setter maps a lone underscore to an empty string, so a
 * document can clear a field explicitly; PageName is stored as given. IsEmpty tests only the seven
 * fields, IsZeroPage tests the page name, and GetAsText joins all eight with bars. The computed
 * properties carry XmlIgnore and stay out of the XML.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace AltaLio.Schematic.Serializers;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class PageStructureType
{
  private string _functionalAssignment;
  private string _higherLevelFunction;
  private string _installationSite;
  private string _mountingLocation;
  private string _higherLevelFunctionNumber;
  private string _documentType;
  private string _userDefined;

  /// <summary>
  /// Only a value exactly equal to this resets a field; longer values that contain it are kept.
  /// </summary>
  private const string ResetStructureValueMarker = "_";
  private const string PageZeroMarker = "0";


  public PageStructureType()
  {
    FunctionalAssignment = string.Empty;
    HigherLevelFunction = string.Empty;
    InstallationSite = string.Empty;
    MountingLocation = string.Empty;
    HigherLevelFunctionNumber = string.Empty;
    DocumentType = string.Empty;
    UserDefined = string.Empty;
    PageName = string.Empty;
  }

  public string FunctionalAssignment
  {
    get
    {
      return _functionalAssignment;
    }
    set
    {
      _functionalAssignment = getStructureElementValue(value);
    }
  }

  public string HigherLevelFunction
  {
    get { return _higherLevelFunction; }
    set
    {
      _higherLevelFunction = getStructureElementValue(value);
    }
  }

  public string InstallationSite
  {
    get { return _installationSite; }
    set
    {
      _installationSite = getStructureElementValue(value);
    }
  }

  public string MountingLocation
  {
    get { return _mountingLocation; }
    set
    {
      _mountingLocation = getStructureElementValue(value);
    }
  }

  public string HigherLevelFunctionNumber
  {
    get { return _higherLevelFunctionNumber; }
    set
    {
      _higherLevelFunctionNumber = getStructureElementValue(value);
    }
  }

  public string DocumentType
  {
    get { return _documentType; }
    set
    {
      _documentType = getStructureElementValue(value);
    }
  }

  public string UserDefined
  {
    get { return _userDefined; }
    set
    {
      _userDefined = getStructureElementValue(value);
    }
  }

  public string PageName { get; set; }

  /// <summary>
  /// Example: "_" becomes "", while "A_1" and null pass through unchanged.
  /// </summary>
  private string getStructureElementValue(string value)
  {
    if (value == ResetStructureValueMarker)
      return string.Empty;
    return value;
  }
  [XmlIgnore]
  public bool IsEmpty
  {
    get
    {
      // Compares with == against the empty string, so a field set to null counts as not empty.
      return FunctionalAssignment == string.Empty
          && HigherLevelFunction == string.Empty
          && InstallationSite == string.Empty
          && MountingLocation == string.Empty
          && HigherLevelFunctionNumber == string.Empty
          && DocumentType == string.Empty
          && UserDefined == string.Empty;
    }
  }
  [XmlIgnore]
  public bool IsZeroPage
  {
    // True only when PageName is exactly "0"; "00" or " 0" are not zero pages.
    get { bool cond = PageName != string.Empty && PageName.Equals(PageZeroMarker); return cond;}
  }
  [XmlIgnore]
  public string GetAsText
  {
    get
    {
      // Example: with only FunctionalAssignment "A1" and PageName "3" set, this gives
      // "A1|||||||3"; null fields format as empty.
      return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}",
        FunctionalAssignment,
        HigherLevelFunction,
        InstallationSite,
        MountingLocation,
        HigherLevelFunctionNumber,
        DocumentType,
        UserDefined,
        PageName
      );
    }
  }
}
