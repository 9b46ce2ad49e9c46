/*
 * Result record that the service fills by reference during downloads and uploads. The constructor
 * sets an empty message, zero counts and both flags to false, but leaves the error container null
 * until the service sets it.
 */
using Quadato.ObsaDex.Web;
using Newtonsoft.Json;
using System.Collections.Concurrent;


namespace Quadato.IxmeZo.CPMSWebView
{
    public class ResultInfo
    {
        public ResultInfo()
        {
            ErrorMessage = "";
            createdParts = 0L;
            createdElements = 0L;
            PartialSuccess = false;
            UserDefinePropsFailed = false;
        }
        public string ErrorMessage { get; set; }
        public long createdParts { get; set; }
        public long createdElements { get; set; }
        public bool? PartialSuccess {get; set;}
        public bool? UserDefinePropsFailed { get; set; }
        public EdzErrorInfoContainer edzErrorInfoContainer { get; set; }
    }
}
