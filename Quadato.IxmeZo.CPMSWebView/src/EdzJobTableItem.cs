/*
 * Shape of one edz job entry: name, export blob, creation time and counters. The finish time,
 * success flags and progress are nullable, so an unfinished job can leave them unset.
 */
using Quadato.ObsaDex.Web;
using Newtonsoft.Json;
using System;

namespace Quadato.IxmeZo.CPMSWebView
{
    public class EdzJobTableItem
    {
        public string EdzName { get; set; }
        public string ExportBlob { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? FinishedDate { get; set; }
        public bool? Success { get; set; }
        public bool? PartialSuccess { get; set; }
        public int? Progress { get; set; }
        public string KnownErrorId { get; set; }
        public string ErrorMessage { get; set; }
        public long Created { get; set; }
        public long CreatedDocuments { get; set; }
        public long CreatedParts { get; set; }
    }
   }
