/*
 * Shapes of the error details returned for an edz file: headline strings, which the import action
 * reports, and structured errors, whose translated messages the upload action reports.
 */
using Quadato.ObsaDex.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quadato.IxmeZo.CPMSWebView
{ 
    public class EdzErrorInfoContainer
    {
        public EdzErrorInfo[] Errors { get; set; }
        public string[] HeadLines { get; set; }
    }

    public class EdzErrorInfo
    {
        public String TranslationId { get; set; }
        public String TranslatedMessage { get; set; }
        public Dictionary<string, string> TranslateParams { get; set; }
    }
}
