/*
 * Holds the name, path and editing area of one project as strings. QuadatoSystemInfoAccess builds
 * these from numbered dictionary keys and flattens them back into those keys.
 * CollectedWorkingProjectInfo extends it with progress data. Each field starts as an empty string,
 * so a default instance returns "" rather than null.
 */
namespace Quadato.MiveVio.EMultiuserMonitor
{
    public class CollectedOpenProjectInfo
    {
        #region Properties
        public

        string ProjectName
        {
            get { return m_esProjectName; }
            set { m_esProjectName = value; }
        }

        public
        string ProjectPath
        {
            get { return m_esProjectPath; }
            set { m_esProjectPath = value; }
        }

        public string EditingArea
        {
            get { return m_esEditingArea; }
            set { m_esEditingArea = value; }
        }
        #endregion

        #region Constructors and Destructors
        public
        CollectedOpenProjectInfo()
        {
        }

        /// <summary>
        /// Stores the arguments as given, null included.
        /// </summary>
        public
        CollectedOpenProjectInfo(string strProjectName, string strProjectPath, string strEditingArea)
        {
            m_esProjectName = strProjectName;
            m_esProjectPath = strProjectPath;
            m_esEditingArea = strEditingArea;
        }
        #endregion
        #region member variables
        private
        string m_esEditingArea = "";
        private
        string m_esProjectName = "";
        private
        string m_esProjectPath = "";
        #endregion
    }
}
