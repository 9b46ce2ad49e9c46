/*
 * Intercepts links before the browser follows them and turns two query actions into script calls.
 * The regex takes the text after "action=api-" up to the next "&". Each recognized action calls a
 * different importer script with the web shop URL from the link, and placing a device also passes
 * the part number. Unrecognized links, and any exception (reported as an error message), return
 * false.
 */
using System;
using System.Text.RegularExpressions;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl.Handlers;
using Microsoft.Web.WebView2.Wpf;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
    public class EDPCloudRequestHandler : WebView2RequestHandler
    {
        public EDPCloudRequestHandler(WebView2 webView)
            : base(webView) { }

        public override bool BeforeBrowse(string link)
        {
            var handled = false;

            try
            {
                // Example: "...?id=7&action=api-placeDeviceFromUrl&x=1" gives the action
                // "placeDeviceFromUrl".
                var match = Regex.Match(link, @"[?&]action=api-([^&]+)");

                if (match.Success)
                {
                    var action = match.Groups[1].Value;

                    var webShopUrl = CustomUriParser.GetUrl(link);

                    if (action == "importPartFromUrl")
                    {
                        EplExecuteScriptAsync("EDZImporter.importPartFromURL", webShopUrl);
                        handled = true;
                    }

                    if (action == "placeDeviceFromUrl")
                    {
                        var partNumber = CustomUriParser.GetPartNumber(link);
                        EplExecuteScriptAsync("EDZImporter.placeMacroFromURL", webShopUrl, partNumber);
                        handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                new BaseException(ex.Message, MessageLevel.Error).FixMessage();
            }

            // Returns true only when one of the two known actions ran.
            return handled;
        }
    }
}
