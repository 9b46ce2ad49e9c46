/*
 * Builds a list of display rows from the shared common data dictionary, one row per key, with each
 * value converted to a string. Any exception while filling it is swallowed, so the list keeps the
 * rows added before the failure.
 */
using System;

using System.Collections.Generic;





namespace LogfileViewer.Common_Data_Dialog

{
  class DisplayCommonData : List<DisplayCommonDataLine>

  {    

    public DisplayCommonData()

    {

      try

      {

        DisplayCommonDataLine oLine = null;

        foreach(string key in LogfileToXml.CommonData.getCommonData().Keys)

        {

          oLine = new DisplayCommonDataLine();

          oLine.Data=key;          

          oLine.Value=System.Convert.ToString(LogfileToXml.CommonData.getCommonData()[key]);

          this.Add(oLine);

        }      

      }

      catch(Exception)

      { 

      }

    }   

  }



  /// <summary>
  /// One display row: Data holds the dictionary key and Value holds its string form.
  /// </summary>
  public class DisplayCommonDataLine
  {
    string sData;

    string sValue;

    #region Properties



    public string Data

    {

      get { return sData; }

      set { sData = value; }

    }



    public string Value

    {

      get { return sValue; }

      set { sValue = value; }

    }

    #endregion

  }

}
