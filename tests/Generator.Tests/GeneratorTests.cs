/*
 * Drives the project generation action end to end and checks the pages it builds. Generate writes
 * an XML document of settings and typicals into the project folder and runs
 * EcGenerateProjectAction through a Runner. It then turns the JSON printed after "_result = " into
 * Info, whose message codes and texts the tests read, while the pages are read from the same open
 * Project. The constructor makes a temp folder with an empty project file and the window macro
 * M.ema, then opens the project. Two tests call ModeInstructionProcessor directly and record the
 * events InsertionModeManager raises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using AltaLio;
using AltaLio.Schematic.Generator;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.HostRunner;
using Xunit;
using PageIds = Quadato.DorvaLix.DataModel.Properties.Page;
using ProjectIds = Quadato.DorvaLix.DataModel.Properties.Project;

namespace Generator.Tests
{
    public class GeneratorTests
    {
        /// <summary>
        /// Window macro: a 40 by 30 box at (10, 50) whose page has counter 7 and function B2, with
        /// one Text at (15, 60) and one PlaceHolder at (20, 55) for variable DT. The expected
        /// coordinates below follow from these numbers.
        /// </summary>
        const string WindowMacro = "<Macro x='10' y='50' width='40' height='30'><Page High_level_function_part1='B2' PAGE_COUNTER='7'/>" +
            "<Text x='15' y='60'/><PlaceHolder x='20' y='55' variables='DT' generator='1'/></Macro>";

        readonly string m_dir = Path.Combine(Path.GetTempPath(), "gen" + Guid.NewGuid().ToString("N"));
        readonly Project m_project;

        public GeneratorTests()
        {
            Directory.CreateDirectory(m_dir);
            File.WriteAllText(Path.Combine(m_dir, "P.elk"), "");
            File.WriteAllText(Path.Combine(m_dir, "M.ema"), WindowMacro);
            m_project = new ProjectManager().OpenProject(Path.Combine(m_dir, "P.elk"));
        }

        /// <summary>
        /// attributes goes into the start tag as written; structure and variables fill the
        /// PageStructure and Variables elements.
        /// </summary>
        static string Insert(int row, string macro, string structure, string attributes = "", string variables = "") =>
            $"<InsertMacro row='{row}' absPath='{macro}' {attributes}><PageStructure>{structure}</PageStructure><Variables>{variables}</Variables></InsertMacro>";

        /// <summary>Runs the action as 003 does (document in the project's folder) and reads _result as 003 reads it.</summary>
        Info Generate(string settings, params string[] typicals)
        {
            string file = Path.Combine(m_project.ProjectDirectoryPath, "gen.xml");
            // Each typical becomes one Typical element with source 'EC' around its instructions.
            File.WriteAllText(file, "<EecRoot><Settings>" + settings + "</Settings><Typicals>" +
                string.Concat(typicals.Select(t => "<Typical source='EC'><Instructions>" + t + "</Instructions></Typical>")) + "</Typicals></EecRoot>");
            var output = new StringWriter();
            var runner = new Runner(output);
            runner.Load(typeof(EcGenerateProjectAction).Assembly.Location);
            runner.Init();
            Assert.True(runner.Run("EcGenerateProjectAction /ecfile:" + file + " /generate_for:Quadato.IxmeZo.EC"), output.ToString());
            // Captures the rest of the line after "_result = "; if nothing was printed, the JSON
            // is empty.
            string json = Regex.Match(output.ToString(), "_result = (.*)").Groups[1].Value.Trim();
            m_project.Filter = null;
            // The JSON goes in as UTF-16 bytes, an encoding that DataContractJsonSerializer reads.
            return (Info)new DataContractJsonSerializer(typeof(Info)).ReadObject(new MemoryStream(Encoding.Unicode.GetBytes(json)));
        }

        /// <summary>
        /// Takes the first string of each message, the one the tests search for names.
        /// </summary>
        static string[] Texts(Info info) => info.m_messages.Select(m => m.m_listStrings[0]).ToArray();

        [Fact]
        public void ModeThenTwoWindowMacrosPlacedSideBySideOnOneGeneratedPage()
        {
            string macro = Path.Combine(m_dir, "M.ema");
            // Mode [X=20] turns on horizontal placement with an offset of 20, and both inserts
            // name the same page, so one page "=A1/3" gets both macros.
            Info info = Generate("<LogLevel>Messages</LogLevel>", "<Mode row='1' type='[X=20]'/>" +
                Insert(2, macro, "<HigherLevelFunction>A1</HigherLevelFunction><PageName>3</PageName>", variables: "<Variable name='DT'>-K1</Variable>") +
                Insert(3, macro, "<HigherLevelFunction>A1</HigherLevelFunction><PageName>3</PageName>", variables: "<Variable name='DT'>-K2</Variable>"));

            Assert.Empty(info.m_messages);
            Page page = Assert.Single(m_project.Pages);
            Assert.Equal("=A1/3", page.Name);
            Assert.Equal(2, page.Properties.PAGE_AUTO_CREATED_INFO.ToInt());
            // The second copy sits 60 further right, the macro width 40 plus the offset 20: Text
            // moves from 15 to 75 and PlaceHolder from 20 to 80.
            Assert.Equal(new[] { 15.0, 75.0 }, page.AllPlacements.OfType<Text>().Select(t => t.Location.X));
            PlaceHolder[] placeHolders = page.AllPlacements.OfType<PlaceHolder>().ToArray();
            Assert.Equal(new[] { 20.0, 80.0 }, placeHolders.Select(p => p.Location.X));
            Assert.Equal(new[] { "-K1", "-K2" }, placeHolders.Select(p => p.Values["DT"]));
            // With LogLevel Messages, typical.log in the project folder records the macro's
            // PROCESSING_INSTRUCTION line.
            Assert.Contains("PROCESSING_INSTRUCTION M.ema", File.ReadAllText(Path.Combine(m_project.ProjectDirectoryPath, "typical.log")));
        }

        [Fact]
        public void MissingMacroFilesAreReportedAsMessages()
        {
            Info info = Generate("", Insert(1, "/no/such/file.xyz", "<PageName>1</PageName>") +
                Insert(2, Path.Combine(m_dir, "missing.ema"), "<PageName>1</PageName>") + Insert(3, Path.Combine(m_dir, "M.ema"), "<PageName>1</PageName>"));

            // An unknown extension gives MACRO_FILE_NOT_FOUND, while a missing .ema file raises
            // API_EXCEPTION whose text names the file.
            Assert.Equal(new[] { APIError.MACRO_FILE_NOT_FOUND, APIError.API_EXCEPTION }, info.m_messages.Select(m => m.m_code).ToArray());
            Assert.Contains("missing.ema", Texts(info)[1]);
            Assert.Empty(m_project.Pages);                      // the stopper ends the typical before row 3
        }

        [Fact]
        public void BreakOnErrorsEndsOnlyTheTypicalWithTheError()
        {
            Info info = Generate("<BreakOnErrors>true</BreakOnErrors>",
                "<Script row='1' FileName='/no/script.xml'/>" + Insert(2, Path.Combine(m_dir, "M.ema"), "<PageName>1</PageName>"),
                Insert(1, Path.Combine(m_dir, "M.ema"), "<PageName>2</PageName>", variables: "<Variable name='DT'>-K1</Variable>"));

            // The missing script in the first typical gives SCRIPT_NOT_FOUND and then the cancel
            // message, and that typical's row 2 never runs. The second typical still makes its
            // page, named "/2" because it has no function.
            Assert.Equal(new[] { APIError.SCRIPT_NOT_FOUND, APIError.GENERATION_WAS_CANCELLED_ON_FIRST_ERROR }, info.m_messages.Select(m => m.m_code).ToArray());
            Assert.Equal("/2", Assert.Single(m_project.Pages).Name);
        }

        [Fact]
        public void ModeStringsSelectModesAndOffsets()
        {
            var manager = new InsertionModeManager();
            var started = new List<string>();
            manager.StartInsertionModeEvent += (s, e) => started.Add(e.InsertionMode + " " + e.DeltaX + " " + e.DeltaY);
            manager.RestoreInsertionModeEvent += (s, e) => started.Add("restore " + e.InsertionMode);
            // Each string goes through a processor in turn against the same manager, so the empty
            // string restores the mode that was set before the overlay.
            foreach (string mode in new[] { "[X/Y=5]", "[X/Y]", "[X=20]", "[Y=-7]", "[O=3.5]", "", "[O=X/Y]", "[+]", "[-]", "[]" })
                new ModeInstructionProcessor(mode, manager).Process();

            // Traced: [X/Y] with no number gives 1 for both deltas, and the empty string restores
            // Vertical from [Y=-7] after [O=3.5]. [+], [-] and [] select Add, Delete and Insert
            // with no offsets.
            Assert.Equal(new[] { "Absolute 5 5", "Absolute 1 1", "Horizontal 20 0", "Vertical 0 -7", "VerticalOverlay 3.5 3.5", "restore Vertical",
                "AbsoluteOverlay 0 0", "Add 0 0", "Delete 0 0", "Insert 0 0" }, started);
        }

        [Fact]
        public void PageNameRules()
        {
            string macro = Path.Combine(m_dir, "M.ema");
            // "0": the page takes the macro page's name; "!": the page is removed, a protected one spared when asked.
            Generate("", Insert(1, macro, "<PageName>0</PageName>") + Insert(2, macro, "<HigherLevelFunction>B2</HigherLevelFunction><PageName>8</PageName>"));
            // Page name "0" takes counter 7 and function B2 from the macro's page, since the first
            // insert gives no function of its own.
            Assert.Equal(new[] { "=B2/7", "=B2/8" }, m_project.Pages.Select(p => p.Name));
            // Write-protects "=B2/8" so that the next run must spare it.
            m_project.Pages[1].Properties.WRITEPROTECTED = true;

            Info info = Generate("", Insert(1, macro, "<HigherLevelFunction>B2</HigherLevelFunction><PageName>7!</PageName>") +
                Insert(2, macro, "<HigherLevelFunction>B2</HigherLevelFunction><PageName>8!</PageName>", "deleteOnlyGeneratedPages='true'"));
            // 7! removes "=B2/7", while 8! with deleteOnlyGeneratedPages keeps the protected page
            // and reports it once.
            Assert.Equal("=B2/8", Assert.Single(m_project.Pages).Name);
            Assert.Equal(APIError.PAGE_IS_PROTECTED, Assert.Single(info.m_messages).m_code);

            // A page macro's pages keep their distances from the first page: 1, 2, 4 from "5" give 5, 6, 8.
            File.WriteAllText(Path.Combine(m_dir, "P.emp"), "<Macro><Page PAGE_COUNTER='1'/><Page PAGE_COUNTER='2'/><Page PAGE_COUNTER='4'/></Macro>");
            Generate("", Insert(1, Path.Combine(m_dir, "P.emp"), "<PageName>5</PageName>"));
            Assert.Equal(new[] { "=B2/8", "/5", "/6", "/8" }, m_project.Pages.Select(p => p.Name));
        }

        [Fact]
        public void VectorModeTakesAFractionalFactor()
        {
            var manager = new InsertionModeManager();
            var started = new List<string>();
            manager.StartInsertionModeEvent += (s, e) => started.Add(e.InsertionMode + " " + e.DeltaX + " " + e.DeltaY);
            // A fraction after X/Y is taken as it stands for both deltas.
            new ModeInstructionProcessor("[X/Y=0.5]", manager).Process();
            Assert.Equal(new[] { "Absolute 0.5 0.5" }, started);
        }

        [Fact]
        public void SequencerPlacesTheNextMacroBelowTheFirst()
        {
            // Sequencer data goes in before Variables: the next macro is placed toward the bottom
            // with an offset of 5.
            string insert = Insert(1, Path.Combine(m_dir, "M.ema"), "<PageName>1</PageName>", variables: "<Variable name='DT'>-K1</Variable>")
                .Replace("<Variables>", "<SequencerData><Direction>Bottom</Direction><Offset>5</Offset></SequencerData><Variables>");
            // The second insert differs only in its row, so both land on page "/1".
            Info info = Generate("", insert + insert.Replace("row='1'", "row='2'"));

            Assert.Empty(info.m_messages);
            // the first at its own place (y 50..80 of the macro), the next its height and the offset below: 50 - 5 - 30
            Assert.Equal(new[] { 60.0, 25.0 }, Assert.Single(m_project.Pages).AllPlacements.OfType<Text>().Select(t => t.Location.Y));
        }

        [Fact]
        public void PlaceholderWithAStoredGeneratorRecordTakesTheNewValues()
        {
            // The placeholder already holds a record named EEC with DT '-K0'.
            File.WriteAllText(Path.Combine(m_dir, "R.ema"), "<Macro x='10' y='50' width='40' height='30'><Page PAGE_COUNTER='7'/>" +
                "<PlaceHolder x='20' y='55' variables='DT' generator='1'><Record name='EEC' DT='-K0'/></PlaceHolder></Macro>");
            Generate("", Insert(1, Path.Combine(m_dir, "R.ema"), "<PageName>1</PageName>", variables: "<Variable name='DT'>-K1</Variable>"));

            // The insert's value -K1 replaces the stored -K0.
            Assert.Equal("-K1", Assert.Single(Assert.Single(m_project.Pages).AllPlacements.OfType<PlaceHolder>()).Values["DT"]);
        }

        [Fact]
        public void PageMacroPagesWithoutCounterOrAcrossTheLetterCaseFollowOneAnother()
        {
            File.WriteAllText(Path.Combine(m_dir, "N.emp"), "<Macro><Page PAGE_COUNTER='1'/><Page/></Macro>");
            File.WriteAllText(Path.Combine(m_dir, "L.emp"), "<Macro><Page PAGE_COUNTER='Z'/><Page PAGE_COUNTER='a'/></Macro>");
            // N.emp's second page has no counter and follows 5 as 6; L.emp's Z and a give A and B
            // from page name A.
            Info info = Generate("", Insert(1, Path.Combine(m_dir, "N.emp"), "<PageName>5</PageName>") +
                Insert(2, Path.Combine(m_dir, "L.emp"), "<HigherLevelFunction>B2</HigherLevelFunction><PageName>A</PageName>"));

            Assert.Empty(info.m_messages);
            Assert.Equal(new[] { "/5", "/6", "=B2/A", "=B2/B" }, m_project.Pages.Select(p => p.Name));
        }

        [Fact]
        public void UnknownPageStructureStopsTheGeneration()
        {
            // Adding coded separators to the name prototype gives a page structure the generator
            // rejects, so it raises API_EXCEPTION and makes no page.
            m_project.NamePrototype.Add(ProjectIds.PROJ_HIERARCHY_CODEDSEPARATORS);
            Info info = Generate("", Insert(1, Path.Combine(m_dir, "M.ema"), "<PageName>1</PageName>"));

            Assert.Equal(APIError.API_EXCEPTION, Assert.Single(info.m_messages).m_code);
            // The message text keeps the spelling "UnknowProjectStructure" as produced.
            Assert.Contains("UnknowProjectStructure", Texts(info)[0]);
            Assert.Empty(m_project.Pages);
        }
    }
}
