/*
 * Converts a UTF-16 text log into an XML tree and saves it. Reading starts in transformTxtToXml,
 * which sends lines before the first system start-up line to an Unassigned element and every later
 * line to writeTrace. writeTrace routes each line using two kinds of state: one field holding the
 * kind of the last structural element, and one field per element kind holding its latest node.
 * Sessions go under LogFile, menu and command-line calls under the session or a call, and plain
 * traces under the current element. Each call and trace gets a severity icon attribute that is
 * pushed up its ancestors while it outranks theirs, and closeXmlLogfile writes the file.
 */
using System;
using System.Runtime.Remoting;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;

namespace LogfileToXml
{
    /// <summary>
    /// One instance handles one conversion. The constructor fixes both paths and builds an empty
    /// document, and the node fields keep pointing at the latest elements between calls to
    /// writeTrace, so lines must be fed in file order.
    /// </summary>
    public class XmlLogfileParser
    {
        /***
         * Enumerations
         */
        private enum AttributeLevel {
            /// <summary>
            /// The declaration order is the severity rank: Trace 0, Warning 1, ImportantInfo 2,
            /// Assert 3, Error 4. These numbers become imageSourceId and decide in
            /// addAttributeToXmlNodeParents whether a parent's icon is replaced, so reordering the
            /// members changes the output.
            /// </summary>
            Trace,
            Warning,
            ImportantInfo,
            Assert,
            Error
        };

        /// <summary>
        /// Kinds of structural element a line can open; the current one is kept in
        /// m_eLogfileElements to route the following trace lines.
        /// </summary>
        private enum LogfileElements
        {
            LogFile,
            Session,
            SystemStart,
            SystemEnd,
            SaveSystemEnd,
            Trace,
            MainmenuItemCall,
            SubmenuItemCall,
            CmdLineInterpreterCall
        };


        /***
         * Class properties
         */
        private string m_sXmlFile;
        /// <summary>
        /// Path of the input log, opened only in transformTxtToXml.
        /// </summary>
        private string m_sTxtFile;

        /// <summary>
        /// Document that owns every node and attribute created here; closeXmlLogfile saves it as a
        /// whole.
        /// </summary>
        private XmlDocument m_xmlDoc;
        /// <summary>
        /// Root element LogFile, created in the constructor; sessions and the Unassigned block are
        /// appended to it.
        /// </summary>
        private XmlNode m_xmlNodeLogfile;
        /// <summary>
        /// Holds the lines read before the first start-up line; created only when the first
        /// non-empty line is not a start-up line.
        /// </summary>
        private XmlNode m_xmlNodeUnassigned;
        /// <summary>
        /// Latest Session. Every later start, end, save-end and main menu node is appended to it
        /// until the next start-up line replaces it.
        /// </summary>
        private XmlNode m_xmlNodeSession;
        private XmlNode m_xmlNodeSystemStart;
        private XmlNode m_xmlNodeSystemEnd;
        private XmlNode m_xmlNodeSaveSystemEnd;
        /// <summary>
        /// Latest main menu call. It stays set across later sessions, and submenu calls fall back
        /// to the Session only while it has never been set.
        /// </summary>
        private XmlNode m_xmlNodeMainmenuItemCall;
        private XmlNode m_xmlNodeSubmenuItemCall;
        /// <summary>
        /// Latest Trace node, used as a scratch field by writeUnassigned and writeTrace.
        /// </summary>
        private XmlNode m_xmlNodeTrace;
        /// <summary>
        /// Latest command-line call; plain traces go into it while the state is
        /// CmdLineInterpreterCall.
        /// </summary>
        private XmlNode m_xmlNodeCommandLineInterpreterCall;

        /// <summary>
        /// Kind of the latest structural element, starting at LogFile. Plain traces and
        /// command-line calls are appended to the node field that matches it.
        /// </summary>
        private LogfileElements m_eLogfileElements;
        /// <summary>
        /// Kind of element that was current when a run of consecutive command-line calls began.
        /// Keeping it lets every call in the run become a sibling under that element rather than
        /// nesting inside the previous call.
        /// </summary>
        private LogfileElements m_eLastElementBeforeCmdLineInterpreter;
        /// <summary>
        /// Count of elements written by writeTrace (sessions, ends, calls and traces); lines
        /// written to Unassigned are not counted.
        /// </summary>
        private int m_nElements;

        /***
         * class functions
         */
        public XmlLogfileParser(string sXmlFile, string sTxtFile) {
            m_sXmlFile = sXmlFile;
            m_sTxtFile = sTxtFile;

            // erase output of previous run
            if (File.Exists(m_sXmlFile)) {
                // Deleting up front means a failed conversion leaves no output from an earlier run
                // behind, since the file is written again only by closeXmlLogfile.
                File.Delete(m_sXmlFile);
            }

            // prepare xmlDoc
            m_xmlDoc = new XmlDocument();
            // The document starts with only the root; no Session node exists until a start-up line
            // is seen.
            m_xmlNodeLogfile = m_xmlDoc.CreateElement("LogFile");
            m_xmlDoc.AppendChild(m_xmlNodeLogfile);

            // set class properties
            m_nElements = 0;
            m_eLogfileElements = LogfileElements.LogFile;

            // init CommonData
            CommonData.initCommonData();
        }

        /// <summary>
        /// Reads the whole input, builds the tree and saves it, returning false if any exception is
        /// thrown along the way. The exception is discarded, and the reader is closed in finally in
        /// either case.
        /// </summary>
        public bool transformTxtToXml() 
        {
            string sLine = string.Empty;
            bool bOk = true;
            bool bIsFirstLine = true;
            StreamReader file = null;

            try 
            {
                // Encoding.Unicode reads the input as UTF-16 little-endian.
                file = new StreamReader(m_sTxtFile, Encoding.Unicode);
                while ( ( sLine = file.ReadLine()) != null) 
                {
                    // Empty lines are skipped before the first-line check, so the first non-empty
                    // line decides whether an Unassigned block is needed.
                    if (string.IsNullOrEmpty(sLine)) 
                        continue;

                    if (bIsFirstLine) 
                    {
                        bIsFirstLine = false;
                        // writeUnassigned reads ahead with the same reader and returns with sLine
                        // set to the start-up line, or to null at end of file. The null case must
                        // leave the loop because writeTrace calls Trim on its argument.
                        if (!sLine.Trim().Contains("(System Start Up"))
                            writeUnassigned(ref file, ref sLine);
                        if (sLine == null)
                            break;
                    }
                    // The first line also reaches this call, whether it was the start-up line
                    // itself or the start-up line found by writeUnassigned.
                    writeTrace(sLine);
                }

                // Saving happens only after the last line has been processed; the element count it
                // returns is not used here.
                closeXmlLogfile();

            } catch (Exception e) {

                bOk = false;
            } finally 
            {
                if (file != null)
                    file.Close();
            }

            return bOk;
        }

        /// <summary>
        /// Collects lines that precede the first start-up line as Trace children of one Unassigned
        /// element under LogFile. It starts with the line already in sLine and reads further lines
        /// from the shared reader. It stops at the start-up line, which is left in sLine for the
        /// caller, or at end of file with sLine null.
        /// </summary>
        private void writeUnassigned(ref StreamReader file, ref string sLine) {
            AttributeLevel eLevel = AttributeLevel.Trace;

            m_xmlNodeUnassigned = m_xmlDoc.CreateElement("Unassigned");
            m_xmlNodeLogfile.AppendChild(m_xmlNodeUnassigned);

            do
            {
                // In a do-while, continue jumps to the loop condition, so an empty line is skipped
                // by reading the next one.
                if (string.IsNullOrEmpty(sLine)) 
                    continue;

                if (sLine.Trim().Contains("(System Start Up"))
                    break;

                // Only severity is detected here. Unlike writeTrace, CommonData.parseTrace is not
                // applied and m_nElements is not incremented.
                parseTrace(ref sLine, ref eLevel);

                XmlAttribute attribute = m_xmlDoc.CreateAttribute("msg");
                attribute.InnerText = sLine;

                m_xmlNodeTrace = m_xmlDoc.CreateElement("Trace");
                m_xmlNodeTrace.Attributes.Append(attribute);
                m_xmlNodeUnassigned.AppendChild(m_xmlNodeTrace);

                // Propagation lifts the Unassigned element and LogFile to the highest severity
                // seen so far.
                addAttributeToXmlNodeParents(ref m_xmlNodeTrace, eLevel);

            } while ((sLine = file.ReadLine()) != null);

        }

        /// <summary>
        /// Routes one non-null line into the tree. Markers are tested in a fixed order and the
        /// first match wins, so a start-up line opens a new session even if it also contains a menu
        /// or command-line marker. Structural lines create a node, store it in their field and set
        /// m_eLogfileElements. Any other non-empty line becomes a Trace under the node that matches
        /// that state.
        /// </summary>
        private void writeTrace(string sTrace) 
        {
            // Session start
            if (sTrace.Trim().Contains("(System Start Up")) 
            {

                string sDate = string.Empty;
                string sTime = string.Empty;
                string sStation = string.Empty;
                string sUser = string.Empty;
                parseSessionTrace(sTrace, ref sDate, ref sTime, ref sStation, ref sUser);

                XmlAttribute attributeDate = m_xmlDoc.CreateAttribute("date");
                attributeDate.InnerText = sDate;
                XmlAttribute attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;
                XmlAttribute attributeUser = m_xmlDoc.CreateAttribute("user");
                attributeUser.InnerText = sUser;
                XmlAttribute attributeStationId = m_xmlDoc.CreateAttribute("station");
                attributeStationId.InnerText = sStation;

                m_xmlNodeSession = m_xmlDoc.CreateElement("Session");
                m_xmlNodeSession.Attributes.Append(attributeDate);
                m_xmlNodeSession.Attributes.Append(attributeTime);
                m_xmlNodeSession.Attributes.Append(attributeUser);
                m_xmlNodeSession.Attributes.Append(attributeStationId);
                m_xmlNodeLogfile.AppendChild(m_xmlNodeSession);

                // write element
                attributeDate = m_xmlDoc.CreateAttribute("date");
                attributeDate.InnerText = sDate;
                attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;
                attributeUser = m_xmlDoc.CreateAttribute("user");
                attributeUser.InnerText = sUser;
                attributeStationId = m_xmlDoc.CreateAttribute("station");
                attributeStationId.InnerText = sStation;

                // SystemStart gets only date and time. Its attributes are created afresh because
                // an attribute instance can belong to only one element; user and station stay on
                // the Session.
                m_xmlNodeSystemStart = m_xmlDoc.CreateElement("SystemStart");
                m_xmlNodeSystemStart.Attributes.Append(attributeDate);
                m_xmlNodeSystemStart.Attributes.Append(attributeTime);
                m_xmlNodeSession.AppendChild(m_xmlNodeSystemStart);

                // trace trunk
                m_nElements++;
                // Traces and command-line calls that follow now go into SystemStart.
                m_eLogfileElements = LogfileElements.SystemStart;
            }
            // Session end
            else if (sTrace.Trim().Contains("(System Shut Down"))
            {

                String sDate = "";
                string sTime = "";
                string sStation = "";
                string sUser = "";
                // Station and user are parsed, but only date and time are written for SystemEnd.
                parseSessionTrace(sTrace, ref sDate, ref sTime, ref sStation, ref sUser);

                XmlAttribute attributeDate = m_xmlDoc.CreateAttribute("date");
                attributeDate.InnerText = sDate;
                XmlAttribute attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;

                // SystemEnd is appended to the current Session. These structural nodes get no icon
                // of their own until a trace under them pushes one up.
                m_xmlNodeSystemEnd = m_xmlDoc.CreateElement("SystemEnd");
                m_xmlNodeSystemEnd.Attributes.Append(attributeDate);
                m_xmlNodeSystemEnd.Attributes.Append(attributeTime);
                m_xmlNodeSession.AppendChild(m_xmlNodeSystemEnd);

                // trace trunk
                m_nElements++;
                m_eLogfileElements = LogfileElements.SystemEnd;
            }
            else if (sTrace.Trim().EndsWith("(Save: System end)")) 
            {
                // This branch matches only when the trimmed line ends with the marker, unlike the
                // Contains tests above; it builds a SaveSystemEnd node the same way as SystemEnd.
                String sDate = "";
                string sTime = "";
                string sStation = "";
                string sUser = "";
                parseSessionTrace(sTrace, ref sDate, ref sTime, ref sStation, ref sUser);

                XmlAttribute attributeDate = m_xmlDoc.CreateAttribute("date");
                attributeDate.InnerText = sDate;
                XmlAttribute attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;

                m_xmlNodeSaveSystemEnd = m_xmlDoc.CreateElement("SaveSystemEnd");
                m_xmlNodeSaveSystemEnd.Attributes.Append(attributeDate);
                m_xmlNodeSaveSystemEnd.Attributes.Append(attributeTime);
                m_xmlNodeSession.AppendChild(m_xmlNodeSaveSystemEnd);

                // trace trunk
                m_nElements++;
                m_eLogfileElements = LogfileElements.SaveSystemEnd;
            }
            // Main menu call
            // 10.04.2017 08:23:37 (02.08.2014 10:09:50 mainmenu item call: Beschreibung)
            else if (sTrace.IndexOf("mainmenu item call") > -1) 
            {

                string sName = string.Empty;
                string sTime = string.Empty;
                // For the sample line above, sName is 'Beschreibung)' with the closing parenthesis
                // kept, and sTime is 08:23:37, the first time in the line.
                parseMainmenuItemCallTrace(sTrace, ref sName, ref sTime);

                XmlAttribute attributeName = m_xmlDoc.CreateAttribute("name");
                attributeName.InnerText = sName;
                XmlAttribute attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;

                m_xmlNodeMainmenuItemCall = m_xmlDoc.CreateElement("MainmenuItemCall");
                m_xmlNodeMainmenuItemCall.Attributes.Append(attributeName);
                m_xmlNodeMainmenuItemCall.Attributes.Append(attributeTime);
                // Main menu calls always sit directly under the current Session.
                m_xmlNodeSession.AppendChild(m_xmlNodeMainmenuItemCall);

                // trace trunk
                m_eLogfileElements = LogfileElements.MainmenuItemCall;
                m_nElements++;
                // A new call starts with the Trace icon (id 0). It pushes 0 to the Session and
                // LogFile only where they have no icon yet, since an equal or higher id stops the
                // walk.
                addAttributeToXmlNodeParents(ref m_xmlNodeMainmenuItemCall, AttributeLevel.Trace);
            }
            // Submenu call
            // 10.04.2017 08:23:38 (02.08.2014 10:09:50 submenu item call: Bedienung: Allgemein (STAT: 0) (Farben: SPS)) [1] 
            else if (sTrace.IndexOf("submenu item call") > -1)
            {
                string sName = string.Empty;
                string sTime = string.Empty;
                // For the sample line, the name is everything after 'submenu item call:', i.e.
                // 'Bedienung: Allgemein (STAT: 0) (Farben: SPS)) [1]', and the time is 08:23:38.
                parseSubmenuItemCallTrace(sTrace, ref sName, ref sTime);

                XmlAttribute attributeName = m_xmlDoc.CreateAttribute("name");
                attributeName.InnerText = sName;
                XmlAttribute attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;

                // The submenu goes under the latest main menu call, or under the Session if no
                // main menu node has ever been created.
                m_xmlNodeSubmenuItemCall = m_xmlDoc.CreateElement("SubmenuItemCall");
                m_xmlNodeSubmenuItemCall.Attributes.Append(attributeName);
                m_xmlNodeSubmenuItemCall.Attributes.Append(attributeTime);
                (m_xmlNodeMainmenuItemCall ?? m_xmlNodeSession).AppendChild(m_xmlNodeSubmenuItemCall);

                // trace trunk
                m_eLogfileElements = LogfileElements.SubmenuItemCall;
                m_nElements++;
                addAttributeToXmlNodeParents(ref m_xmlNodeSubmenuItemCall, AttributeLevel.Trace);
            }
            // Command line interpreter call
            // There can be more than one command line interpreter call inside another call.
            // 08.04.2017 09:16:16 (02.08.2014 10:09:50 Command Line Interpreter::execute: PWFREI) [150] 
            else if (sTrace.IndexOf("Command Line Interpreter::execute:") > -1)
            {
                // Only the first call of a consecutive run records the previous state. Later calls
                // in the run keep it, so m_eLastElementBeforeCmdLineInterpreter still names the
                // element that owns the whole run.
                if (m_eLogfileElements != LogfileElements.CmdLineInterpreterCall)
                {
                    m_eLastElementBeforeCmdLineInterpreter = m_eLogfileElements;
                }

                String sName = string.Empty;
                string sTime = string.Empty;
                // For the sample line, sName is 'PWFREI) [150]' and sTime is 09:16:16.
                parseCommandLineInterpreterTrace(sTrace, ref sName, ref sTime);

                XmlAttribute attributeName = m_xmlDoc.CreateAttribute("name");
                attributeName.InnerText = sName;
                XmlAttribute attributeTime = m_xmlDoc.CreateAttribute("time");
                attributeTime.InnerText = sTime;

                // Unlike menu calls, this node gets no icon here; it receives one only when a
                // later trace inside it propagates upward.
                m_xmlNodeCommandLineInterpreterCall = m_xmlDoc.CreateElement("CmdLineInterpreterCall");
                m_xmlNodeCommandLineInterpreterCall.Attributes.Append(attributeName);
                m_xmlNodeCommandLineInterpreterCall.Attributes.Append(attributeTime);

                // This call can be inside another call
                if (m_eLogfileElements == LogfileElements.MainmenuItemCall)
                {
                    m_xmlNodeMainmenuItemCall.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                }
                else if (m_eLogfileElements == LogfileElements.SystemStart)
                {
                    m_xmlNodeSystemStart.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                }
                else if (m_eLogfileElements == LogfileElements.SubmenuItemCall)
                {
                    m_xmlNodeSubmenuItemCall.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                }
                else if (m_eLogfileElements == LogfileElements.SystemEnd)
                {
                    m_xmlNodeSystemEnd.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                }
                else if (m_eLogfileElements == LogfileElements.SaveSystemEnd)
                {
                    m_xmlNodeSaveSystemEnd.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                }
                else if (m_eLogfileElements == LogfileElements.CmdLineInterpreterCall)
                {
                    // Consecutive calls, e.g. two execute lines right after a main menu call, both
                    // become children of that main menu node rather than the second nesting in the
                    // first.
                    if (m_eLastElementBeforeCmdLineInterpreter == LogfileElements.SystemStart)
                    {
                        m_xmlNodeSystemStart.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                    }
                    else if (m_eLastElementBeforeCmdLineInterpreter == LogfileElements.MainmenuItemCall)
                    {
                        m_xmlNodeMainmenuItemCall.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                    }
                    else if (m_eLastElementBeforeCmdLineInterpreter == LogfileElements.SubmenuItemCall)
                    {
                        m_xmlNodeSubmenuItemCall.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                    }
                    else if (m_eLastElementBeforeCmdLineInterpreter == LogfileElements.SystemEnd)
                    {
                        m_xmlNodeSystemEnd.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                    }
                    else if (m_eLastElementBeforeCmdLineInterpreter == LogfileElements.SaveSystemEnd)
                    {
                        m_xmlNodeSaveSystemEnd.AppendChild(m_xmlNodeCommandLineInterpreterCall);
                    }
                }

                // trace trunk
                m_nElements++;
                // From here on, plain traces go into this command-line node until another
                // structural line arrives.
                m_eLogfileElements = LogfileElements.CmdLineInterpreterCall;
            }
            // A trace
            else if (sTrace != "") 
            {
                // trace trunk
                m_nElements++;

                // parse trace

                    // error, warning?
                    AttributeLevel eLevel = AttributeLevel.Trace;
                    // parseTrace only sets eLevel and leaves the text unchanged.
                    // CommonData.parseTrace then receives the line by reference, so the msg stored
                    // below is whatever text it leaves.
                    parseTrace(ref sTrace, ref eLevel);

                    // CommonData?
                    CommonData.parseTrace(ref sTrace);

                // trace trunk

                XmlAttribute attribute = m_xmlDoc.CreateAttribute("msg");
                attribute.InnerText = sTrace;

                // The new Trace is appended to the node for the current state. A trace after a
                // command-line call goes into that call, not back into the menu that owns it.
                m_xmlNodeTrace = m_xmlDoc.CreateElement("Trace");
                m_xmlNodeTrace.Attributes.Append(attribute);

                // Write test to XML node, depending on message type
                if (m_eLogfileElements == LogfileElements.SystemStart) 
                {
                    m_xmlNodeSystemStart.AppendChild(m_xmlNodeTrace);
                } 
                else if (m_eLogfileElements == LogfileElements.MainmenuItemCall)
                {
                    m_xmlNodeMainmenuItemCall.AppendChild(m_xmlNodeTrace);
                }
                else if (m_eLogfileElements == LogfileElements.SubmenuItemCall)
                {
                    m_xmlNodeSubmenuItemCall.AppendChild(m_xmlNodeTrace);
                }
                else if (m_eLogfileElements == LogfileElements.CmdLineInterpreterCall)
                {
                    m_xmlNodeCommandLineInterpreterCall.AppendChild(m_xmlNodeTrace);
                }
                else if (m_eLogfileElements == LogfileElements.SystemEnd)
                {
                    m_xmlNodeSystemEnd.AppendChild(m_xmlNodeTrace);
                }
                else if (m_eLogfileElements == LogfileElements.SaveSystemEnd)
                {
                    m_xmlNodeSaveSystemEnd.AppendChild(m_xmlNodeTrace);
                }

                // Example: a ' WARNING ' trace (id 1) under a main menu call with id 0 sets the
                // call, Session and LogFile to the warning icon. A later plain trace (id 0) stops
                // at the first parent, since 1 >= 0.
                addAttributeToXmlNodeParents(ref m_xmlNodeTrace, eLevel);
            }
        }

        /// <summary>
        /// Extracts session values by pattern and marker. The first dd.dd.dddd match is the date
        /// (the dots in the pattern match any character) and the first hh:mm:ss match is the time.
        /// Station and user are the words after 'Station:' and 'User:'. A date or time that is not
        /// found keeps the value the caller passed.
        /// </summary>
        private void parseSessionTrace(string sTrace, ref string sDate, ref string sTime, ref string sStation, ref string sUser) 
        {
            Regex fileRegEx = new Regex(@"[0-9]{2}.[0-9]{2}.[0-9]{4}");
            Match m = fileRegEx.Match(sTrace);
            if (m.Success)
                sDate = m.Value;


            Regex fileRegEx2 = new Regex(@"[0-9]{2}:[0-9]{2}:[0-9]{2}");
            Match m2 = fileRegEx2.Match(sTrace);
            if (m2.Success)
                sTime = m2.Value;


            // Station and user are reset here, so they stay empty unless their marker is found.
            sStation = "";

            int idx;
            idx = sTrace.IndexOf("Station:");
            if (idx > -1) 
            {
                string tmp = sTrace;
                // 8 is the length of 'Station:'. The value runs up to the next space, so for '...
                // Station: S1 User: U1 )' the station is 'S1'. A value at the very end of the
                // line, with no space after it, leaves the station empty.
                tmp = tmp.Substring(idx + 8).Trim();
                int idx2 = tmp.IndexOf(" ");
                if (idx2 > -1)
                {
                    tmp = tmp.Substring(0, idx2).Trim();
                    sStation = tmp;
                }
            }

            sUser = "";


            idx = sTrace.IndexOf("User:");
            if (idx > -1) 
            {
                string tmp = sTrace;
                // 5 is the length of 'User:'. The same rule applies, so in the example above the
                // user is 'U1'.
                tmp = tmp.Substring(idx + 5).Trim();
                int idx2 = tmp.IndexOf(" ");
                if (idx2 > -1) 
                {
                    tmp = tmp.Substring(0, idx2).Trim();
                    sUser = tmp;
                }
            }

        }

        /// <summary>
        /// The name is all text after 'mainmenu item call:' (19 characters), trimmed. The time is
        /// the first hh:mm:ss in the line, which for lines with two timestamps is the leading one.
        /// If no time is found, sTime keeps the caller's value.
        /// </summary>
        private void parseMainmenuItemCallTrace(string sTrace, ref string sName, ref string sTime) 
        {

            sName = "";

            int idx;
            idx = sTrace.IndexOf("mainmenu item call:");
            if (idx > -1) 
            {
                string tmp = sTrace.Substring(idx + 19).Trim();
                sName = tmp;
            }

            Regex fileRegEx2 = new Regex(@"[0-9]{2}:[0-9]{2}:[0-9]{2}");
            Match m2 = fileRegEx2.Match(sTrace);
            if (m2.Success) 
            {
                string sCompTime = m2.Value;
                sTime = sCompTime;
            }
        }

        /// <summary>
        /// Same scheme as the main menu parser, with the 18-character marker 'submenu item call:'.
        /// </summary>
        private void parseSubmenuItemCallTrace(string sTrace, ref string sName, ref string sTime) 
        {

            sName = "";

            int idx;
            idx = sTrace.IndexOf("submenu item call:");
            if (idx > -1) 
            {
                string tmp = sTrace.Substring(idx + 18).Trim();
                sName = tmp;
            }

            Regex fileRegEx2 = new Regex(@"[0-9]{2}:[0-9]{2}:[0-9]{2}");
            Match m2 = fileRegEx2.Match(sTrace);
            if (m2.Success)
            {
                string sCompTime = m2.Value;
                sTime = sCompTime;
            }
        }

        /// <summary>
        /// Same scheme, with the 34-character marker 'Command Line Interpreter::execute:'.
        /// </summary>
        private void parseCommandLineInterpreterTrace(string sTrace, ref string sName, ref string sTime) 
        {

            sName = "";

            int idx;
            idx = sTrace.IndexOf("Command Line Interpreter::execute:");
            if (idx > -1) 
            {
                string tmp = sTrace.Substring(idx + 34).Trim();
                sName = tmp;
            }

            Regex fileRegEx2 = new Regex(@"[0-9]{2}:[0-9]{2}:[0-9]{2}");
            Match m2 = fileRegEx2.Match(sTrace);
            if (m2.Success)
            {
                string sCompTime = m2.Value;
                sTime = sCompTime;
            }
        }

        /// <summary>
        /// Sets eLevel from keywords matched with surrounding spaces: ' ERROR ' beats ' ASSERT ',
        /// which beats ' WARNING '. 'Locking of object ' is checked separately and overrides any of
        /// them, so a line with both ' ERROR ' and that phrase ends up as ImportantInfo. The text
        /// is not modified.
        /// </summary>
        private void parseTrace(ref string sTrace, ref AttributeLevel eLevel)
        {
            eLevel = AttributeLevel.Trace;

            int idx;
            int idx1;
            int idx2;
            int idx3;

            idx = sTrace.IndexOf(" ERROR ");
            idx1 = sTrace.IndexOf(" ASSERT ");
            idx2 = sTrace.IndexOf(" WARNING ");
            idx3 = sTrace.IndexOf("Locking of object ");

            if (idx > -1)
            {
                eLevel = AttributeLevel.Error;
            }
            else if (idx1 > -1)
            {
                eLevel = AttributeLevel.Assert;
            }
            else if (idx2 > -1)
            {
                eLevel = AttributeLevel.Warning;
            }
            if (idx3 > -1)
            {
                eLevel = AttributeLevel.ImportantInfo;
            }
        }

        /// <summary>
        /// Marks a node with an icon path and a numeric id for eLevel, then walks up through its
        /// ancestors. At each ancestor it stops if the ancestor's id is equal or higher; otherwise
        /// it overwrites the ancestor's icon with this level's and moves up. The walk ends at the
        /// document node, so every ancestor up to LogFile can be updated. The node must already be
        /// attached to the tree.
        /// </summary>
        private void addAttributeToXmlNodeParents(ref XmlNode oXmlNode, AttributeLevel eLevel) 
        {

            string sImageSource = string.Empty;

            XmlAttribute attribute_imageSource = m_xmlDoc.CreateAttribute("imageSource");

            switch (eLevel) 
            {
                case AttributeLevel.Trace:
                {
                    sImageSource = "\\Icons\\normal.ico"; break;
                }
                case AttributeLevel.Assert:
                {
                    sImageSource = "\\Icons\\hinweis.ico"; break;
                }
                case AttributeLevel.Error:
                {
                    sImageSource = "\\Icons\\error.ico"; break;
                }
                case AttributeLevel.Warning:
                {
                    sImageSource = "\\Icons\\warning.ico"; break;
                }
                case AttributeLevel.ImportantInfo:
                {
                    sImageSource = "\\Icons\\important.ico"; break;
                }
            }

            attribute_imageSource.InnerText = sImageSource;
            // Appending an attribute whose name is already present replaces the old one, so
            // repeated calls leave one imageSource and one imageSourceId per node.
            oXmlNode.Attributes.Append(attribute_imageSource);

            XmlAttribute attribute_imageSourceId = m_xmlDoc.CreateAttribute("imageSourceId");
            // The id is the enum's declaration index, e.g. Assert gives '3'.
            attribute_imageSourceId.InnerText = Convert.ToInt32(eLevel).ToString();
            oXmlNode.Attributes.Append(attribute_imageSourceId);

            XmlNode oXmlNodeTmp = oXmlNode;
            XmlNode oXmlNodeParent;
            XmlAttribute oXmlAttributeParent;
            XmlAttribute oXmlAttributeParentSearch;
            
            for (oXmlNodeParent = oXmlNode.ParentNode; oXmlNodeParent.Name != "#document"; oXmlNodeParent = oXmlNodeParent.ParentNode)
            {
                // The child just updated now carries this level's id, so the comparison in effect
                // checks the ancestor against eLevel.
                oXmlAttributeParentSearch = oXmlNodeTmp.Attributes["imageSourceId"];
                oXmlAttributeParent = oXmlNodeParent.Attributes["imageSourceId"];

                if (oXmlAttributeParent != null && Convert.ToInt32(oXmlAttributeParent.InnerText) >= Convert.ToInt32(oXmlAttributeParentSearch.InnerText))
                {
                    break;
                }
                attribute_imageSource = m_xmlDoc.CreateAttribute("imageSource");
                attribute_imageSource.InnerText = sImageSource;
                oXmlNodeParent.Attributes.Append(attribute_imageSource);

                attribute_imageSourceId = m_xmlDoc.CreateAttribute("imageSourceId");
                attribute_imageSourceId.InnerText = Convert.ToInt32(eLevel).ToString();
                oXmlNodeParent.Attributes.Append(attribute_imageSourceId);

                oXmlNodeTmp = oXmlNodeParent;
            }
        }

        /// <summary>
        /// Writes the document to the output path, replacing any existing file, and returns how
        /// many elements writeTrace counted. transformTxtToXml calls it once all lines have been
        /// read.
        /// </summary>
        public int closeXmlLogfile() {
            m_xmlDoc.Save(m_sXmlFile);
            return m_nElements;
        }
    }
}
