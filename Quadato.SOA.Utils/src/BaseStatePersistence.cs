/*
 * Gathers small helpers for forms and command-line tools: registry storage of per-form strings and
 * of control texts, a UU-style text encoder and decoder, message boxes routed through the Decider
 * dialog, option parsing from the command line and environment, a levelled log writer, fixed
 * tables of error codes and debug levels, and list view column sizing. Both registry classes open
 * a key under HKEY_CURRENT_USER\Software built from a settings path, a branch name, the form's
 * Name and its type's full name, creating it on first use. Options supplies the debug level that
 * BasicErroMan passes to the BaseErroMan constructor. Registry failures are swallowed, so callers
 * get empty strings or no-ops instead of exceptions.
 */
using System;
using System.Windows.Forms;


using Microsoft.Win32;

using Quadato.DorvaLix.Base;
using EplApi = Quadato.DorvaLix;

using System.ComponentModel;

namespace Quadato.SOA.Utils
{
    /// <summary>
    /// Reads and writes named string values for one form; each call opens its own key through
    /// StateNode and disposes it again.
    /// </summary>
    public class BaseStatePersistence                                           
    {
        /// <summary>
        /// Keeps form values apart from the values ControlStatePersistor writes under its
        /// "ControlState" branch.
        /// </summary>
        private static String BRANCH_NAME = "FormState";
        private static String REGISTRY_PATH_SEPARATOR = "\\";
        private static String RPS = REGISTRY_PATH_SEPARATOR;

        private System.Windows.Forms.Form mParent;
        private String mSettingsPath;

        public BaseStatePersistence(System.Windows.Forms.Form parent, String settingsPath)
        {
            mParent = parent;
            mSettingsPath = settingsPath;
        }

        /// <summary>
        /// Returns string.Empty both when the value is missing and when anything fails, such as a
        /// non-string value making the cast throw, so an absent value and a stored empty string
        /// look the same.
        /// </summary>
        public String GetProperty(String key)
        {
            try
            {
                string value;
                // StateNode hands over a newly opened key, so disposing it here releases that
                // handle.
                using (RegistryKey node = StateNode)
                    value = (string)node.GetValue(key);
                if (value != null)
                    return value;
                else
                    return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Passing a string makes the value be stored as a registry string; any failure is silently
        /// ignored.
        /// </summary>
        public void SetProperty(String key, String value)
        {
            try
            {
                using (RegistryKey node = StateNode)
                    node.SetValue(key, value);
            }
            catch (Exception)
            {
            }
        }

        private RegistryKey StateNode
        {
            get
            {
                String screens = "Screen ";

                foreach (System.Windows.Forms.Screen screen in
                    System.Windows.Forms.Screen.AllScreens)
                {
                    screens += screen.Bounds.ToString();
                }
                // If this returns null, the next use throws, which the callers' catch blocks turn
                // into an empty result or a no-op.
                RegistryKey settingsNode =
                    Registry.CurrentUser.OpenSubKey("Software", true);

                // Example: settings path "MyApp\\Tool", form Name "MainForm" and type
                // "App.MainForm" give "MyApp\Tool\FormState\MainForm: App.MainForm".
                String keyname = mSettingsPath + RPS +
                                BRANCH_NAME + RPS + mParent.Name + ": " +
                                mParent.GetType().FullName;

                // Opened writable so SetProperty can write; CreateSubKey also creates any missing
                // intermediate keys.
                RegistryKey key = settingsNode.OpenSubKey(keyname, true);
                if (key == null)
                    key = settingsNode.CreateSubKey(keyname);
                // Closing the parent leaves the returned subkey open; the caller owns and must
                // dispose it.
                settingsNode.Close();
                return key;
            }
        }
    }

    /// <summary>
    /// Turns every 3 characters into 4 printable characters and back, each output character
    /// carrying 6 bits offset by 32.
    /// </summary>
    public class UUCoder
    {
        /// <summary>
        ///  Constructor
        /// </summary>
        public UUCoder()
        {
        }

        #region UUEncode und UUDecode 
        /// <summary>
        /// UUDecode.
        /// Dekodiert einen in UU-Code geschriebenen Code.
        /// </summary>
        /// <param name="sBuffer">String im UU-Code</param>
        /// <returns>Dekodierter Code</returns>
        public string uuDecode(string sBuffer)
        {
            // Decoding reads 4 characters per step and rebuilds 3; for example "2&D@" gives 72,
            // 105 and 32, i.e. "Hi" plus one padding space.
            string sRetBuffer = string.Empty;
            try
            {
                //  Steps = Count div 4
                var iLen = sBuffer.Length;
                // An input length that is not a multiple of 4 makes Substring throw, and the catch
                // then returns the input unchanged.
                for (var i = 1; i <= iLen; i += 4)
                {
                    sRetBuffer += Convert.ToString(
                        (char)(
                        (Convert.ToChar(sBuffer.Substring(i - 1, 1)) - 32) * 4 +
                        (Convert.ToChar(sBuffer.Substring(i, 1)) - 32) / 16
                        )
                        );
                    sRetBuffer += Convert.ToString(
                        (char)(
                        Convert.ToChar(sBuffer.Substring(i, 1)) % 16 * 16 +
                        (Convert.ToChar(sBuffer.Substring(i + 1, 1)) - 32) / 4
                        )
                        );
                    sRetBuffer += Convert.ToString(
                        (char)(
                        Convert.ToChar(sBuffer.Substring(i + 1, 1)) % 4 * 64 +
                        Convert.ToChar(sBuffer.Substring(i + 2, 1)) - 32
                        )
                        );
                    // Strips the spaces uuEncode pads with; as it runs after each group, spaces
                    // ending any group of decoded text are removed as well.
                    sRetBuffer = sRetBuffer.TrimEnd(' ');
                }
            }
            catch (Exception)
            {
                // On any failure, including a null input, the input itself is returned.
                sRetBuffer = sBuffer;
            }
            return sRetBuffer;
        }

        /// <summary>
        /// UUEncode.
        /// Enkodiert einen String (z.B. der Uploadpfad) in UU-Code.
        /// </summary>
        /// <param name="sBuffer">Der zu enkodierende String.</param>
        /// <returns>Enkodierter UU-Code.</returns>
        public string uuEncode(string sBuffer)
        {
            string sRetBuffer = string.Empty;
            try
            {
                //  In Byte zerlegen
                if (sBuffer.Length % 3 != 0)
                {
                    // Pads with spaces to a multiple of 3, e.g. "Hi" becomes "Hi " so the loop
                    // below never reads past the end.
                    string s = new String(' ', 3 - sBuffer.Length % 3);
                    //  mit Space auffüllen
                    sBuffer += s;
                }
                //  Steps = Count div 3
                int iLen = sBuffer.Length;
                for (int i = 1; i <= iLen; i += 3)
                {
                    // For "Hi ": 72/4+32 gives '2', 0*16+105/16+32 gives '&', 9*4+0+32 gives 'D',
                    // 32%64+32 gives '@'.
                    sRetBuffer += Convert.ToString((char)(Convert.ToChar(sBuffer.Substring(i - 1, 1)) / 4 + 32));
                    sRetBuffer += Convert.ToString((char)(Convert.ToChar(sBuffer.Substring(i - 1, 1)) % 4 * 16 + Convert.ToChar(sBuffer.Substring(i, 1)) / 16 + 32));
                    sRetBuffer += Convert.ToString((char)(Convert.ToChar(sBuffer.Substring(i, 1)) % 16 * 4 + Convert.ToChar(sBuffer.Substring(i + 1, 1)) / 64 + 32));
                    sRetBuffer += Convert.ToString((char)(Convert.ToChar(sBuffer.Substring(i + 1, 1)) % 64 + 32));
                }
                //  UU enkodierten String wieder zurückgeben
            }   
            catch(Exception) 
            {
                // A failure such as a null input returns the input as it was.
                sRetBuffer = sBuffer;
            }
            return sRetBuffer;
        }
        #endregion UUEncode und UUDecode 

    }

    /// <summary>
    /// Restores registered controls' Text when the form loads and stores it when the form closes,
    /// keyed by control name.
    /// </summary>
    public class ControlStatePersistor
    {
        private static String BRANCH_NAME = "ControlState";
        private static String REGISTRY_PATH_SEPARATOR = "\\";
        private static String RPS = REGISTRY_PATH_SEPARATOR;

        private System.Windows.Forms.Form parent;
        private String settingsPath;
        private System.Collections.Generic.List<Control> mControls = new System.Collections.Generic.List<Control>();

        public ControlStatePersistor(System.Windows.Forms.Form parent, String settingsPath)
        {
            this.parent = parent;
            this.settingsPath = settingsPath;

            // Both handlers are attached at once, so controls must be added with addControl before
            // the form's Load event fires.
            this.parent.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
            this.parent.Load += new System.EventHandler(OnLoad);
        }

        public void addControl(Control c) { mControls.Add(c); }

        /// <summary>
        /// One exception ends the whole loop, so controls after a failing one keep their current
        /// text.
        /// </summary>
        public void OnLoad(Object sender,
                              System.EventArgs e)
        {
            try
            {
                foreach (Control c in mControls)
                {
                    // Controls sharing a Name share one stored value.
                    String keyName = c.Name + ":Text";

                    object value;
                    using (RegistryKey node = ControlStateNode)
                        value = node.GetValue(keyName);
                    // With no stored value the control keeps the text it already has.
                    if (value != null)
                        c.Text = value.ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Never sets e.Cancel, so saving cannot stop the form from closing; a key is opened and
        /// closed for every control.
        /// </summary>
        private void OnClosing(Object sender,
                                System.ComponentModel.CancelEventArgs e)

        {
            try
            {
                foreach (Control c in mControls)
                {
                    String keyName = c.Name + ":Text";
                    using (RegistryKey node = ControlStateNode)
                        node.SetValue(keyName ,c.Text);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same key layout as BaseStatePersistence.StateNode, under the "ControlState" branch
        /// instead.
        /// </summary>
        private RegistryKey ControlStateNode
        {
            get
            {
                RegistryKey settingsNode =
                    Registry.CurrentUser.OpenSubKey("Software", true);

                String keyname = settingsPath + RPS +
                                BRANCH_NAME + RPS + parent.Name + ": " +
                                parent.GetType().FullName;

                RegistryKey key = settingsNode.OpenSubKey(keyname, true);
                if (key == null)
                    key = settingsNode.CreateSubKey(keyname);
                settingsNode.Close();
                return key;
            }
        }

        /// <summary>
        /// Parses the part after the first '=': "Width=120" gives 120 and "a=1=2" gives 1, while
        /// text without '=' throws.
        /// </summary>
        private int GetNumberFromAssignment(string assignment)
        {
            return Convert.ToInt32(assignment.Split("=".ToCharArray())[1]);
        }
    }

    /// <summary>
    /// The parent argument is not passed on; each method hands fixed numeric dialog type, return
    /// and icon values to Decider.Decide and casts its result to DialogResult.
    /// </summary>
    public class EMessageBox
    {
        //  Objekte für ShowError-MessageBox
        public static DialogResult ShowError(System.Windows.Forms.IWin32Window parent, String message, String title)
        {
            return (DialogResult)new EplApi.Base.Decider().Decide((EplApi.Base.EnumDecisionType)6, message, title, (EplApi.Base.EnumDecisionReturn)1, (EplApi.Base.EnumDecisionReturn)1, "", false, (EplApi.Base.EnumDecisionIcon)((int)Decider.EnumDecisionIcon.ERROR_ICON));
        }
        // Objekte für die ShowWarning-Methode
        public static DialogResult ShowWarning(System.Windows.Forms.IWin32Window parent, String message, String title)
        {
            return (DialogResult)new EplApi.Base.Decider().Decide((EplApi.Base.EnumDecisionType)6, message, title, (EplApi.Base.EnumDecisionReturn)1, (EplApi.Base.EnumDecisionReturn)1, "", false, (EplApi.Base.EnumDecisionIcon)((int)Decider.EnumDecisionIcon.ERROR_ICON));
        }
        public static DialogResult ShowStop(System.Windows.Forms.IWin32Window parent, String message, String title)
        {
            return (DialogResult)new EplApi.Base.Decider().Decide((EplApi.Base.EnumDecisionType)6, message, title, (EplApi.Base.EnumDecisionReturn)1, (EplApi.Base.EnumDecisionReturn)1, "", false, (EplApi.Base.EnumDecisionIcon)((int)Decider.EnumDecisionIcon.STOP_ICON));
        }
        // Objekte für die ShowInformation-Methode
        public static DialogResult ShowInformation(System.Windows.Forms.IWin32Window parent, String message, String title)
        {
            return (DialogResult)new EplApi.Base.Decider().Decide((EplApi.Base.EnumDecisionType)6, message, title, (EplApi.Base.EnumDecisionReturn)1, (EplApi.Base.EnumDecisionReturn)1, "", false, (EplApi.Base.EnumDecisionIcon)((int)Decider.EnumDecisionIcon.ERROR_ICON));
        }
        // OK oder Abbrechen
        public static DialogResult ShowOKCancel(System.Windows.Forms.IWin32Window parent, String message, String title)
        {
            return (DialogResult)new EplApi.Base.Decider().Decide((EplApi.Base.EnumDecisionType)1, message, title, (EplApi.Base.EnumDecisionReturn)1, (EplApi.Base.EnumDecisionReturn)1, "", false, (EplApi.Base.EnumDecisionIcon)((int)Decider.EnumDecisionIcon.QUESTION_ICON));
        }
        // Nochmal versuchen oder abbrechen
        public static DialogResult ShowRetryCancel(System.Windows.Forms.IWin32Window parent, String message, String title)
        {
            // Downloader.downloadFile compares this result with DialogResult.Cancel to decide
            // whether to stop waiting.
            return (DialogResult)new EplApi.Base.Decider().Decide((EplApi.Base.EnumDecisionType)4, message, title, (EplApi.Base.EnumDecisionReturn)4, (EplApi.Base.EnumDecisionReturn)2, "", false, (EplApi.Base.EnumDecisionIcon)((int)Decider.EnumDecisionIcon.QUESTION_ICON));
        }
    }

    public class Options
    {
        protected System.Collections.Specialized.NameValueCollection mProperties;

        public Options()
        {
            // Property names are compared case-sensitively with the invariant culture, so "-D" and
            // "-d" are different options.
            this.mProperties = new System.Collections.Specialized.NameValueCollection(StringComparer.Create(System.Globalization.CultureInfo.InvariantCulture, false));
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            // Index 0 is the program path; every "-name" takes the next argument as its value,
            // even one starting with '-': "-v -d 3" stores v="-d" and skips "3".
            for (int i=0; i<commandLineArgs.Length; i++)
            {
                if (commandLineArgs[i].StartsWith("-"))
                {
                    string propertyName = commandLineArgs[i].Substring(1);
                    // A trailing "-name" with no following argument is stored as "true".
                    if (++i >= commandLineArgs.Length)
                        this.mProperties[propertyName] = "true";
                    else
                    {
                        string propertyValue = commandLineArgs[i];
                        this.mProperties[propertyName] = propertyValue;
                    }
                }
            }
            //
            //  Get "PIB_DEBUGLEVEL" from environment and overwrite the value, if any
            //
            if (Environment.GetEnvironmentVariable("PIB_DEBUGLEVEL") != null)
                mDebugLevel = Environment.GetEnvironmentVariable("PIB_DEBUGLEVEL");
            //
            //  Get "-d" from command line and overwrite the value, if any
            //
            if (this.mProperties["d"] != null) mDebugLevel = this.mProperties["d"];
            //
            //  Get "PIB_LOGPATH" from environment and overwrite the value, if any
            //
            if (Environment.GetEnvironmentVariable("PIB_LOGPATH") != null)
                mLogpath = Environment.GetEnvironmentVariable("PIB_LOGPATH");
            //
            //  Get "-g" from command line and overwrite the value, if any
            //
            if (this.mProperties["g"] != null) mLogpath = this.mProperties["g"];
        }

        /// <summary>
        /// Holds every parsed option; the environment variables read below are not added to it.
        /// </summary>
        public System.Collections.Specialized.NameValueCollection Properties { get { return this.mProperties; } }
        private string mDebugLevel = "0";
        /// <summary>
        /// Command-line -d overrides PIB_DEBUGLEVEL; a non-numeric value throws FormatException
        /// only when this is read.
        /// </summary>
        public int DebugLevel { get { return Convert.ToInt32(mDebugLevel); } }
        private string mLogpath = string.Empty;
        public string LogPath { get { return mLogpath; } }
        /// <summary>
        /// Null when no -s option was given.
        /// </summary>
        public string Step { get { return this.mProperties["s"]; } }
    }
    
    /// <summary>
    /// Writes timestamped error, warning and debug lines; nothing is written until openStream or a
    /// subclass sets the writer.
    /// </summary>
    public class BaseErroMan : IDisposable
    {
		public static long PIB_OK = 0;
		public static long PIB_KO = 1;

        protected long mDebugLevel;
        protected System.IO.TextWriter mTextWriter;

        public BaseErroMan(long debugLevel)
        {
            this.mDebugLevel = debugLevel;
            this.mTextWriter = null;
        }

        /// <summary>
        /// "-" selects the console; any other name is opened for appending in UTF-16.
        /// </summary>
        public void openStream(string streamName)
        {
            if (streamName == "-")
                this.mTextWriter = Console.Out;
            else
                this.mTextWriter = new System.IO.StreamWriter(streamName, true, System.Text.Encoding.Unicode);
        }

        /// <summary>
        /// Errors and warnings are written whatever the debug level; returning the number lets
        /// callers write "return setError(...)".
        /// </summary>
        public long setError(long errorNumber, string errorMsg)
        {
            if (this.mTextWriter == null) return errorNumber;
            this.mTextWriter.WriteLine(DateTime.Now.ToString() + " Error " + errorNumber.ToString() + ": " + errorMsg);
            this.mTextWriter.Flush();
            return errorNumber;
        }

        public long setWarning(long warningNumber, string warningMsg)
        {
            if (this.mTextWriter == null) return warningNumber;
            this.mTextWriter.WriteLine(DateTime.Now.ToString() + " Warning " + warningNumber.ToString() + ": " + warningMsg);
            this.mTextWriter.Flush();
            return warningNumber;
        }

        /// <summary>
        /// A message is written only when its level is at most the configured one: configured 2
        /// writes levels 0 to 2 and skips 3.
        /// </summary>
        public long setDebug(long debugLevel, string debugMsg)
        {
            if (this.mTextWriter == null) return PIB_OK;
            if (debugLevel <= this.mDebugLevel)
            {
                this.mTextWriter.WriteLine(DateTime.Now.ToString() + " Debug " + debugLevel.ToString() + ": " + debugMsg);
                this.mTextWriter.Flush();
            }
            return PIB_OK;
        }

        /// <summary>
        /// Splits the text on line breaks, after turning CRLF into LF, and writes each line
        /// prefixed with ": " under the preceding entry.
        /// </summary>
        public long setContinuation(long debugLevel, string continuationMsg)
        {
            if (this.mTextWriter == null) return PIB_OK;
            if (debugLevel <= this.mDebugLevel)
            {
                foreach (string s in continuationMsg.Replace("\r\n", "\n").Split('\n'))
                    this.mTextWriter.WriteLine(": " + s);
                this.mTextWriter.Flush();
            }
            return PIB_OK;
        }

        /// <summary>
        /// Explicit implementation, so disposal needs a cast to IDisposable or a using block; the
        /// console writer is left open.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.mTextWriter != null && this.mTextWriter != Console.Out)
            {
                this.mTextWriter.Close();
                this.mTextWriter.Dispose();
            }
        }
    }

    /// <summary>
    /// Fixed set of error codes with descriptions; the private constructor keeps the set to the
    /// instances below.
    /// </summary>
    public class PibError
    {
        private long mNumber;
        private string mDescription;

        public long Number { get { return this.mNumber; } }
        public string Description { get { return this.mDescription; } }
        /// <summary>
        /// Lets a PibError be passed where a long is expected, e.g.
        /// setError(PibError.CONFIGURATION, ...) logs number 5.
        /// </summary>
        public static implicit operator long(PibError pibError) { return pibError.Number; }

        private PibError(long number, string description)
        {
            this.mNumber = number;
            this.mDescription = description;
        }

        public static PibError OK = new PibError(0, "succeeded");
		/// <summary>
		/// Same instance as OK, so both compare equal by reference.
		/// </summary>
		public static PibError NONE = OK;
		public static PibError GENERAL = new PibError(1, "general error");
		public static PibError SYSTEM = new PibError(2, "system error");
		public static PibError DRIVER_FAILED = new PibError(3, "driver failed");
		public static PibError CONFIGURATION = new PibError(5, "configuration");
		public static PibError INITIALISATION = new PibError(6, "initialisation");
		public static PibError STEP_NOT_FOUND = new PibError(40, "step not found");
		public static PibError NOT_IMPLEMENTED = new PibError(3000, "not implemented");
    }

    /// <summary>
    /// Fixed set of debug levels, each registering itself by number so a long can be cast back to
    /// its instance.
    /// </summary>
    public class DebugLevel
    {
		/// <summary>
		/// Must stay above the instances below, since static fields initialize in textual order and
		/// each constructor adds to this dictionary.
		/// </summary>
		private static System.Collections.Generic.Dictionary<long, DebugLevel> smDebugLevel = new System.Collections.Generic.Dictionary<long, DebugLevel>();

		public static DebugLevel SEVERE = new DebugLevel(0, "errors");
		public static DebugLevel WARNING = new DebugLevel(1, "warnings");
		public static DebugLevel FINE = new DebugLevel(2, "trace fine");
		public static DebugLevel FINER = new DebugLevel(3, "trace finer");
		public static DebugLevel FINEST = new DebugLevel(4, "trace finest (may reduce performance)");

		private long mNumber;
		private string mDescription;

		public long Number { get { return this.mNumber; } }
        public string Description { get { return this.mDescription; } }
		/// <summary>
		/// (DebugLevel)3 gives FINER; a number with no instance throws KeyNotFoundException.
		/// </summary>
		public static explicit operator DebugLevel(long number) { return smDebugLevel[number]; } 

		private DebugLevel(long number, string description)
		{
			this.mNumber = number;
			this.mDescription = description;
			// A second instance with an already used number would throw ArgumentException during
			// type initialization.
			smDebugLevel.Add(number, this);
		}
    }

    public class BasicErroMan : BaseErroMan
    {
        protected Options mOptions;

        /// <summary>
        /// Reading options.DebugLevel here throws FormatException if the configured level is not a
        /// number.
        /// </summary>
        public BasicErroMan(Options options) : base(options.DebugLevel)
        {
            this.mOptions = options;
        }
    }

    // helper to rearrange the columns of the listview according to the values
    public class ListViewHelper
    {
        /// <summary>
        /// Runs only when the list has items; each column is first auto-sized to its content, then
        /// widened to fit its header text.
        /// </summary>
        public static void rearrangeColumns(System.Windows.Forms.ListView listView, System.Drawing.Graphics g)
        {
            if (listView != null && listView.Items != null && listView.Items.Count > 0)
            {
                foreach (var header in listView.Columns)
                {
                    var width = g.MeasureString(((ColumnHeader)header).Text, listView.Font);
                    // Header width plus a 5 pixel margin, e.g. a measured 40.4 becomes 45.
                    var intWidth = Convert.ToInt32(width.Width) + 5;
                    ((ColumnHeader)header).Width = -1;
                    // Setting -1 auto-sizes the column to its widest item; if that stays narrower
                    // than the header, the header width is used.
                    if (((ColumnHeader)header).Width < intWidth)
                        ((ColumnHeader)header).Width = intWidth;

                }
            }
        }
    }
}
