/*
 * Tests for the log viewer's text-to-XML conversion. Parse writes a log as UTF-16 to a temporary
 * file, runs XmlLogfileParser on it, asserts the parser's return value and loads the XML it wrote.
 * The tests then query that XML with XPath: where each line is nested, which attributes a session
 * gets, and how imageSourceId values carry up to enclosing nodes. The dialog test calls Parse
 * first and then creates DisplayCommonData with no arguments, so its rows come from the log that
 * was just converted.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LogfileToXml;
using LogfileViewer.Common_Data_Dialog;
using Xunit;

public class LogfileViewerTests
{
    /// <summary>
    /// The first line comes before the start-up line, so it lands under Unassigned. The second
    /// Version line comes after a main menu call, and the dialog test expects it not to be listed.
    /// </summary>
    const string Session =
        "10.04.2017 08:23:30 (02.08.2014 10:09:50 before the start) [0]\r\n" +
        "10.04.2017 08:23:35 (System Start Up) Station: PC01 User: anna [1]\r\n" +
        "10.04.2017 08:23:35 (02.08.2014 10:09:50 Version: 2.7.3 (Build 1234)) [1]\r\n" +
        "10.04.2017 08:23:36 (02.08.2014 10:09:50 submenu item call: Early) [2]\r\n" +
        "10.04.2017 08:23:37 (02.08.2014 10:09:50 mainmenu item call: Beschreibung) [3]\r\n" +
        "10.04.2017 08:23:38 (02.08.2014 10:09:50 submenu item call: Bedienung) [4]\r\n" +
        "10.04.2017 08:23:39 (02.08.2014 10:09:50 Command Line Interpreter::execute: PWFREI) [5]\r\n" +
        "10.04.2017 08:23:40 (02.08.2014 10:09:50 WARNING Low memory) [6]\r\n" +
        "10.04.2017 08:23:41 (02.08.2014 10:09:50 mainmenu item call: Drucken) [7]\r\n" +
        "10.04.2017 08:23:42 (02.08.2014 10:09:50 Version: 9.9) [8]\r\n" +
        "10.04.2017 08:23:43 (02.08.2014 10:09:50 ERROR Save failed) [9]\r\n" +
        "10.04.2017 08:23:44 (System Shut Down) Station: PC01 User: anna [10]\r\n";

    // Window1 does: new XmlLogfileParser(xml, log).transformTxtToXml(), then shows the xml
    static XmlDocument Parse(string log, bool ok = true)
    {
        // GetTempFileName creates the text file; the XML path is that name with ".xml" added.
        string txt = Path.GetTempFileName(), xml = txt + ".xml";
        File.WriteAllText(txt, log, Encoding.Unicode);
        // ok defaults to true, so most callers also assert that the transform succeeded.
        Assert.Equal(ok, new XmlLogfileParser(xml, txt).transformTxtToXml());
        XmlDocument doc = new XmlDocument();
        doc.Load(xml);
        return doc;
    }

    /// <summary>
    /// Reads the imageSourceId attribute of the first node that the XPath matches. An XPath that
    /// matches nothing throws here instead of returning a value.
    /// </summary>
    static string Level(XmlDocument doc, string xpath)
    {
        return doc.SelectSingleNode(xpath).Attributes["imageSourceId"].Value;
    }

    [Fact]
    public void SessionBecomesNestedTreeWithSeveritiesPushedUp()
    {
        XmlDocument doc = Parse(Session);
        Assert.Contains("before the start", doc.SelectSingleNode("/LogFile/Unassigned/Trace/@msg").Value);
        XmlNode session = doc.SelectSingleNode("/LogFile/Session");
        Assert.Equal("10.04.2017 08:23:35 anna PC01", string.Join(" ", session.Attributes["date"].Value, session.Attributes["time"].Value,
            session.Attributes["user"].Value, session.Attributes["station"].Value));
        // Only direct children are listed. The Early submenu comes before any main menu and stays
        // at session level, and the Version lines are not among these names.
        Assert.Equal(new[] { "SystemStart", "SubmenuItemCall", "MainmenuItemCall", "MainmenuItemCall", "SystemEnd" },
            session.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
        Assert.Equal("08:23:44", doc.SelectSingleNode("/LogFile/Session/SystemEnd/@time").Value);
        const string cmd = "/LogFile/Session/MainmenuItemCall[1]/SubmenuItemCall/CmdLineInterpreterCall";
        Assert.Contains("WARNING Low memory", doc.SelectSingleNode(cmd + "/Trace/@msg").Value);
        // The command call, its Bedienung submenu and the Beschreibung main menu all carry the
        // same value, so the warning's level reaches every ancestor.
        Assert.Equal("111", Level(doc, cmd) + Level(doc, cmd + "/..") + Level(doc, cmd + "/../.."));
        // Trace[2] is the ERROR line, because Trace[1] is the later Version line. Its value is
        // expected on the Drucken menu, the session and the LogFile root.
        Assert.Equal("4444", Level(doc, "/LogFile/Session/MainmenuItemCall[2]/Trace[2]") + Level(doc, "/LogFile/Session/MainmenuItemCall[2]")
            + Level(doc, "/LogFile/Session") + Level(doc, "/LogFile"));
    }

    [Fact]
    public void LogWithoutStartLineStaysUnassigned()
    {
        // The blank line between the two entries adds no Trace, so exactly two are expected.
        XmlDocument doc = Parse("10.04.2017 08:23:30 (02.08.2014 10:09:50 first) [0]\r\n\r\n10.04.2017 08:23:31 (02.08.2014 10:09:50 ASSERT x) [1]\r\n");
        Assert.Equal(2, doc.SelectNodes("/LogFile/Unassigned/Trace").Count);
        Assert.Equal("33", Level(doc, "/LogFile/Unassigned") + Level(doc, "/LogFile"));
    }

    [Fact]
    public void CommonDataDialogListsHeaderFacts()
    {
        Parse(Session);
        DisplayCommonData rows = new DisplayCommonData();
        Assert.Equal("Version=2.7.3 (Build 1234)", string.Join(";", rows.Select(r => r.Data + "=" + r.Value)));
    }
}
