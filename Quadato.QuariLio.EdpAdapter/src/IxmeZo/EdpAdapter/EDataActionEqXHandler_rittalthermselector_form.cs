/*
 * Handles an EPLAN action called with a "Link" parameter that holds a portal URL. It runs
 * XCabCalculatePowerDissipationAction for all zones and reads that action's output parameters from
 * the same context. Project data, climate areas and cabinets are turned into an XML prefill
 * document, which is URL-encoded and posted to the portal's put action in the session taken from
 * the link. The link is then returned with an rtputresult parameter appended. If the calculation
 * action is missing or fails, nothing is posted and the link is left unchanged.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Xml.XPath;
using System.Xml.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.QuariLio.EData;

namespace Quadato.IxmeZo.EdpAdapter
{
    class EDataActionEqXHandler_rittalthermselector_form : IEplAction
    {
        public Boolean Execute(ActionCallingContext oActionCallingContext)
        {
            Boolean ret = false;
            oActionCallingContext.AddParameter("Result", ret ? "1" : "0");
            
            XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0",
                                                      "utf-8" , null));
                XmlElement root = doc.CreateElement(string.Empty, "rittalThermPrefill", string.Empty);
                doc.AppendChild(root);

                String result = "";
            String gotWinLink = "";
            // The incoming Link must be an absolute URI, because it is later parsed with new Uri,
            // which throws UriFormatException otherwise.
            oActionCallingContext.GetParameter("Link", ref gotWinLink);
            ActionManager manager = new ActionManager();
            // FindAction returns null when the action is not registered; res then stays false and
            // the whole export is skipped.
            Quadato.DorvaLix.ApplicationFramework.Action getResult = manager.FindAction("XCabCalculatePowerDissipationAction");
            Boolean res = false;
            ActionCallingContext ctx = new ActionCallingContext();
            // The same context carries the input and, after Execute, the calculated values read
            // below, so it must not be replaced in between.
            ctx.AddParameter("zone", "all");
            if (getResult!= null)
                res = getResult.Execute(ctx);


            if(res){
                //preset
                addParamToXml(ctx, ref doc, ref root,
                              "PN", "projectName");
                addParamToXml(ctx, ref doc, ref root,
                              "C" , "companyName");
                addParamToXml(ctx, ref doc, ref root,
                              "CN", "contactName");
                addParamToXml(ctx, ref doc, ref root,
                              "CP", "contactphonefax");
                addParamToXml(ctx, ref doc, ref root,
                              "V" , "voltage");
                addParamToXml(ctx, ref doc, ref root,
                              "F" , "frequency");

                String acAmountStr = "";
                            String ccAmountStr = "";
                ctx.GetParameter("AC", ref acAmountStr);
                            ctx.GetParameter("CC", ref ccAmountStr);


                int acAmount = 0;
                // An empty count counts as 0, and a non-numeric value makes Convert.ToInt32 throw
                // FormatException.
                if (acAmountStr.Length > 0) { acAmount = Convert.ToInt32(acAmountStr); }
                int ccAmount = 0;
                if (ccAmountStr.Length > 0) { ccAmount = Convert.ToInt32(ccAmountStr); }


                // Areas are found by probing A1P through A100P rather than by the AC count. For
                // example, a non-empty "A3P" yields an acArea with number "3" holding a powerLoss
                // element; areas above 100 are never exported.
                for(int i = 1 ; i<=100 ; i++)
                {
                    //areas
                    String tag = "A" + i.ToString() + "P";
                    String value = "";
                    ctx.GetParameter(tag, ref value);
                    if (value.Length > 0) {
                        XmlElement area = doc.CreateElement(string.Empty, "acArea", string.Empty);
                        area.SetAttribute("number", i.ToString());
                        addParamToXml(ctx, ref doc, ref area,
                          "A" + i.ToString() + "P", "powerLoss");
                        root.AppendChild(area);
                    }
                }

                // Runs from 1 to the CC count. For cabinet 2 it reads "C2P", "C2OI", "C2MTE" and
                // so on, and appends the numbered controlCabinet element even when all of those
                // values are empty.
                for(int i = 1 ; i<= ccAmount ; i++)
                {
                    //cabinets
                    XmlElement cab = doc.CreateElement(string.Empty, "controlCabinet", string.Empty);
                    cab.SetAttribute("number", i.ToString());
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "P" , "partNumber");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "OI", "installationOption");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "MTE", "maxTemperatureExtern");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "MTI", "maxTemperatureIntern");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "NTE", "minTemperatureExtern");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "NTI", "minTemperatureIntern");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "DP", "designationPrefix");
                    addParamToXml(ctx, ref doc, ref cab,
                                "C" + i.ToString() + "A" , "acAreas");



                    root.AppendChild(cab);
                }



                    result += "</rittalThermPrefill>\n";
                    MemoryStream str = new MemoryStream();
                    XmlWriterSettings settings = new XmlWriterSettings();
                    // UTF8Encoding(false) writes no byte-order mark, so the decoded string starts
                    // directly with the XML declaration.
                    settings.Encoding = new UTF8Encoding(false);
                    settings.ConformanceLevel = ConformanceLevel.Document;
                    settings.Indent = true;
                    XmlWriter writer = XmlWriter.Create(str, settings);

                    doc.WriteContentTo(writer);
                    writer.Flush();
                    writer.Close();
                    // The serialized document replaces result completely before it is encoded into
                    // the post body.
                    result = Encoding.UTF8.GetString(str.ToArray());

                    String portalResult = "ERROR";

                    Uri            portalUrl = new Uri(gotWinLink);
                    UrlQuery       urlQuery = new UrlQuery(portalUrl, true);
                    EDataPortalProxy portalConnection = new EDataPortalProxy(gotWinLink);

                    String phpsessionid = "";
                    // The portal session id is taken from the link's query, so the post runs in
                    // the session the link already belongs to.
                    if (urlQuery.contains("PHPSESSID"))
                    {
                        phpsessionid = urlQuery.getValue("PHPSESSID");

                        //add session id that was gathered from Win-Url, before login was called (first step)
                        portalConnection.setPhpSessId(phpsessionid);
                    }

                    // The leading "&" lets the parameter be appended to the post data, and UTF-8
                    // encoding keeps non-ASCII text intact.
                    String osPost = "&rtprefill=" + System.Web.HttpUtility.UrlEncode(result, Encoding.UTF8);
                    string cleandPortalUrl = portalUrl.Scheme + "://" + portalUrl.Host + ":" + portalUrl.Port + portalUrl.AbsolutePath;

                    portalConnection.postActionUrl("rittalthermselector-put", osPost, cleandPortalUrl);
                    // Set only after postActionUrl returns without throwing; an exception from the
                    // post propagates and leaves Link unchanged.
                    portalResult = "OK";
                    String backToWinLink = gotWinLink + "&rtputresult=" + portalResult;
                    // Overwrites the Link parameter, so the caller receives its own link with
                    // "&rtputresult=OK" appended.
                    oActionCallingContext.AddParameter("Link", backToWinLink);
                    return(true);
            }

        

            return true;
        }
        /// <summary>
        /// Adds a child element only when the named parameter is non-empty. It returns 1 when an
        /// element was added and 0 otherwise, and every caller ignores the return value.
        /// </summary>
        static int addParamToXml(ActionCallingContext cc,
                                 ref XmlDocument d, ref XmlElement elem,
                                 String paramName, String xmlName)
        {
            String param = "";
            cc.GetParameter(paramName, ref param);
            if (param.Length > 0)
            {
                XmlElement subelem = d.CreateElement(string.Empty, xmlName, string.Empty);
                subelem.InnerText = param;
                elem.AppendChild(subelem);
                return (1);
            }
            return (0);
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        /// <summary>
        /// The registered name uses a hyphen where the class name uses an underscore; callers must
        /// invoke the action by this registered name.
        /// </summary>
        public Boolean OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataActionEqXHandler_rittalthermselector-form";
            Ordinal = 20;
            return true;
        }
    }

}
