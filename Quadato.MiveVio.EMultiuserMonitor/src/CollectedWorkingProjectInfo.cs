/*
 * Adds a description of the work being done and a percentage to the open-project record.
 * QuadatoSystemInfoAccess uses it for its single working project, read from and written to the
 * W-prefixed, WhatIsDone and Percent keys.
 */
namespace Quadato.MiveVio.EMultiuserMonitor
{
    public class CollectedWorkingProjectInfo : CollectedOpenProjectInfo
    {
        public string WhatIsDone
        {
            get { return m_esWhatIsDone; }
            set { m_esWhatIsDone = value; }
        }

        public
        int Percent
        {
            get { return m_nPercent; }
            set { m_nPercent = value; }
        }

        #region Constructors and Destructors
        public CollectedWorkingProjectInfo()
        {
        }

        public
        CollectedWorkingProjectInfo(string strProjectName, string strProjectPath, string strWhatIsDone, int nPercent, string strEditingArea) :
                base(strProjectName, strProjectPath, strEditingArea)
        {
            m_esWhatIsDone = strWhatIsDone;
            m_nPercent = nPercent;
        }
        #endregion
        #region member variables
        private
        string m_esWhatIsDone = "";
        /// <summary>
        /// Any int is accepted with no range check; a missing or unparseable Percent key yields 0
        /// in ConvertFrom.
        /// </summary>
        private
        int m_nPercent;
        #endregion
    }
}
