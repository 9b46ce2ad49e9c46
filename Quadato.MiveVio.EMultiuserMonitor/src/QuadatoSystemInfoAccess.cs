/*
 * Translates between a typed view of one client's state and the flat QuadatoSystemInfo message;
 * that state covers identity strings, process id, product info, a working project and a list of
 * open projects. ConvertTo writes each field as a string under a fixed key, numbering open
 * projects 1, 2, 3 and giving the working project W-keys. ConvertFrom parses the same keys back
 * and defaults anything missing or unparseable. The private get/set overloads do all string
 * conversion, so both conversion methods must use the same key names for a round trip to restore
 * the values.
 */
using System.Collections.Generic;

namespace Quadato.MiveVio.EMultiuserMonitor
{
    public class QuadatoSystemInfoAccess
    {
        #region Properties
        public
        string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        public
        string Phone
        {
            get
            {
                return m_strPhone;
            }
            set
            {
                m_strPhone = value;
            }
        }

        public
        string Email
        {
            get
            {
                return m_strEmail;
            }
            set
            {
                m_strEmail = value;
            }
        }

        public
        string Computer
        {
            get
            {
                return m_strComputer;
            }
            set
            {
                m_strComputer = value;
            }
        }

        public
        long ProcessId
        {
            get
            {
                return m_lProcessId;
            }
            set
            {
                m_lProcessId = value;
            }
        }

        public
        string Version
        {
            get
            {
                return m_strVersion;
            }
            set
            {
                m_strVersion = value;
            }
        }

        public
        string HostName
        {
            get
            {
                return m_strHostName;
            }
            set
            {
                m_strHostName = value;
            }
        }

        public
        string User
        {
            get
            {
                return m_esUser;
            }
            set
            {
                m_esUser = value;
            }
        }

        public
        string ProductInfo
        {
            get
            {
                return m_esProductInfo;
            }
            set
            {
                m_esProductInfo = value;
            }
        }

        /// <summary>
        /// May be null: it stays null until addProject or ConvertFrom finds at least one numbered
        /// project, and reset sets it back to null.
        /// </summary>
        public
        List<CollectedOpenProjectInfo> OpenedProjects
        {
            get
            {
                return m_openedProjects;
            }
            set
            {
                m_openedProjects = value;
            }
        }

        /// <summary>
        /// Null means no working project; ConvertTo then writes no W-keys, and ConvertFrom leaves
        /// it null when WProjectName is absent.
        /// </summary>
        public
        CollectedWorkingProjectInfo WorkingProjectInfo
        {
            get
            {
                return m_WorkingProjectInfo;
            }
            set
            {
                m_WorkingProjectInfo = value;
            }
        }

        public
        InfoType OperationType
        {
            get
            {
                return m_nInfoType;
            }
            set
            {
                m_nInfoType = value;
            }
        }

        public
        bool StartReceive
        {
            get
            {
                return m_bStartReceive;
            }
            set
            {
                m_bStartReceive = value;
            }
        }
        #endregion

        #region Constructors and Destructors
        public
        QuadatoSystemInfoAccess()
        {
        }

        /// <summary>
        /// Makes a shallow copy: afterwards the project list and the working project object are
        /// shared with other. So addProject, removeProject or reset on either instance changes the
        /// list both see. other must not be null, since its properties are read without a check.
        /// </summary>
        public
        void CopyFrom(QuadatoSystemInfoAccess other)
        {
            Name = other.Name;
            Phone = other.Phone;
            Email = other.Email;
            Computer = other.Computer;
            ProcessId = other.ProcessId;
            HostName = other.HostName;
            User = other.User;
            ProductInfo = other.ProductInfo;
            OpenedProjects = other.OpenedProjects;
            WorkingProjectInfo = other.WorkingProjectInfo;
            OperationType = other.OperationType;
            StartReceive = other.StartReceive;
            Version = other.Version;
        }

        /// <summary>
        /// Assigns every field, so nothing from the previous state survives. Missing string keys
        /// become empty; ProcessId becomes 0 and StartReceive false when missing or unparseable. A
        /// null info resets instead.
        /// </summary>
        public
        void ConvertFrom(QuadatoSystemInfo info)
        {
            if (info == null)
            {
                reset();
                return;
            }

            getInfoParameterValue(info, "Name", out m_strName);
            getInfoParameterValue(info, "Phone", out m_strPhone);
            getInfoParameterValue(info, "Email", out m_strEmail);
            getInfoParameterValue(info, "Computer", out m_strComputer);
            getInfoParameterValue(info, "ProcessId", out m_lProcessId);
            getInfoParameterValue(info, "HostName", out m_strHostName);
            getInfoParameterValue(info, "ProductInfo", out m_esProductInfo);
            getInfoParameterValue(info, "User", out m_esUser);
            getInfoParameterValue(info, "StartReceive", out m_bStartReceive);
            getInfoParameterValue(info, "Version", out m_strVersion);
            // The int code is cast without validation, so a number outside InfoType's named
            // members is kept as is.
            m_nInfoType = (InfoType)info.OperationType;
            string esPrjName, esPrjPath, esEditingArea;
            // These are set to null rather than cleared, so a list shared through CopyFrom is left
            // untouched; they stay null unless the keys below are found.
            m_WorkingProjectInfo = null;
            m_openedProjects = null;
            // A working project exists only if WProjectName is present; its other keys are
            // optional and default to empty or 0.
            if (getInfoParameterValue(info, "WProjectName", out esPrjName))
            {
                getInfoParameterValue(info, "WProjectPath", out esPrjPath);
                string esWhatIsDone;
                getInfoParameterValue(info, "WhatIsDone", out esWhatIsDone);
                getInfoParameterValue(info, "WEditingArea", out esEditingArea);
                int nPercent;
                getInfoParameterValue(info, "Percent", out nPercent);
                m_WorkingProjectInfo = new CollectedWorkingProjectInfo(
                    esPrjName, esPrjPath, esWhatIsDone, nPercent, esEditingArea);
            }

            // Reads 1ProjectName, 2ProjectName and so on, stopping at the first missing number:
            // with keys for 1, 2 and 4, only two projects are rebuilt. The path and area keys for
            // each index are optional.
            int n = 1;
            string sn = n.ToString();
            while (getInfoParameterValue(info, sn + "ProjectName", out esPrjName))
            {
                getInfoParameterValue(info, sn + "ProjectPath", out esPrjPath);
                getInfoParameterValue(info, sn + "EditingArea", out esEditingArea);

                CollectedOpenProjectInfo collOpenPrjInfo = new CollectedOpenProjectInfo(esPrjName, esPrjPath, esEditingArea);
                // The list is created lazily, so an info with no 1ProjectName leaves
                // OpenedProjects null rather than empty.
                if (m_openedProjects == null)
                {
                    m_openedProjects = new List<CollectedOpenProjectInfo>();
                }
                m_openedProjects.Add(collOpenPrjInfo);
                n++;
                sn = n.ToString();
            }
        }

        /// <summary>
        /// Builds a new message on each call. Scalar fields are always written, even when empty or
        /// default, so the receiver sees every key. Numbers and booleans go through ToString,
        /// giving for example "True" and "42", which the matching TryParse overloads read back.
        /// </summary>
        public
        QuadatoSystemInfo ConvertTo()
        {
            QuadatoSystemInfo info = new QuadatoSystemInfo();

            setInfoParameterValue(info, "Name", m_strName);
            setInfoParameterValue(info, "Phone", m_strPhone);
            setInfoParameterValue(info, "Email", m_strEmail);
            setInfoParameterValue(info, "Computer", m_strComputer);
            setInfoParameterValue(info, "ProcessId", m_lProcessId);
            setInfoParameterValue(info, "HostName", m_strHostName);
            setInfoParameterValue(info, "ProductInfo", m_esProductInfo);
            setInfoParameterValue(info, "User", m_esUser);
            setInfoParameterValue(info, "StartReceive", m_bStartReceive);
            setInfoParameterValue(info, "Version", m_strVersion);
            info.OperationType = (int)m_nInfoType;

            if (m_WorkingProjectInfo != null)
            {
                setInfoParameterValue(info, "WProjectName", m_WorkingProjectInfo.ProjectName);
                setInfoParameterValue(info, "WProjectPath", m_WorkingProjectInfo.ProjectPath);
                setInfoParameterValue(info, "WEditingArea", m_WorkingProjectInfo.EditingArea);
                setInfoParameterValue(info, "WhatIsDone", m_WorkingProjectInfo.WhatIsDone);
                setInfoParameterValue(info, "Percent", m_WorkingProjectInfo.Percent);
            }

            // Numbering starts at 1 to match the ConvertFrom loop: two projects produce
            // 1ProjectName, 1ProjectPath, 1EditingArea, then 2ProjectName and so on. An empty list
            // writes no project keys, which ConvertFrom reads back as null.
            if (m_openedProjects != null)
            {
                int n = 1;
                string sn = n.ToString();
                foreach (CollectedOpenProjectInfo openPrjInfo in m_openedProjects)
                {
                    setInfoParameterValue(info, sn + "ProjectName", openPrjInfo.ProjectName);
                    setInfoParameterValue(info, sn + "ProjectPath", openPrjInfo.ProjectPath);
                    setInfoParameterValue(info, sn + "EditingArea", openPrjInfo.EditingArea);

                    n++;
                    sn = n.ToString();
                }
            }

            return info;
        }

        /// <summary>
        /// Creates the list on first use; duplicates are not checked.
        /// </summary>
        public
        void addProject(CollectedOpenProjectInfo openProjectInfo)
        {
            if (m_openedProjects == null)
            {
                m_openedProjects = new List<CollectedOpenProjectInfo>();
            }
            m_openedProjects.Add(openProjectInfo);
        }

        /// <summary>
        /// CollectedOpenProjectInfo does not override Equals, so List.Remove matches by reference
        /// and removes only the first occurrence of that exact instance. A different object with
        /// the same name and path stays. Does nothing when the list is null.
        /// </summary>
        public
        void removeProject(CollectedOpenProjectInfo openProjectInfo)
        {
            if (m_openedProjects != null)
            {
                m_openedProjects.Remove(openProjectInfo);
            }
        }

        /// <summary>
        /// Replaces the reference; passing null clears the working project.
        /// </summary>
        public
        void updateWorkingProject(CollectedWorkingProjectInfo collWorkingPrjInfo)
        {
            m_WorkingProjectInfo = collWorkingPrjInfo;
        }

        /// <summary>
        /// Returns every field to its initial value, which ConvertFrom(null) also does.
        /// </summary>
        public
        void reset()
        {
            m_lProcessId = 0;
            m_strName = "";
            m_strPhone = "";
            m_strEmail = "";
            m_strComputer = "";
            m_strHostName = "";
            m_esProductInfo = "";
            m_esUser = "";
            m_strVersion = "";

            m_WorkingProjectInfo = null;
            // Clearing before dropping the list also empties it for any other instance that
            // received the same list through CopyFrom.
            if (m_openedProjects != null)
            {
                m_openedProjects.Clear();
                m_openedProjects = null;
            }

            m_nInfoType = InfoType.fNone;
            m_bStartReceive = false;
        }
        #endregion

        #region member variables
        private
        long m_lProcessId;
        private
        string m_strName = "";
        private
        string m_strPhone = "";
        private
        string m_strEmail = "";
        private
        string m_strComputer = "";
        private
        string m_strHostName = "";
        private
        string m_esProductInfo = "";
        private
        string m_esUser = "";
        private
        string m_strVersion = "";

        private
        CollectedWorkingProjectInfo m_WorkingProjectInfo;
        private
        List<CollectedOpenProjectInfo> m_openedProjects;

        private
        InfoType m_nInfoType;
        private
        bool m_bStartReceive;
        #endregion

        #region utility methods

        /// <summary>
        /// Overwrites an existing key, so writing the same parameter twice keeps the last value.
        /// </summary>
        private
        void setInfoParameterValue(QuadatoSystemInfo info, string parameter, string strValue)
        {
            info.Parameters[parameter] = strValue;
        }

        /// <summary>
        /// Returns false and an empty string when the key is absent; a key present with a null
        /// value returns true and null.
        /// </summary>
        private
        bool getInfoParameterValue(QuadatoSystemInfo info, string parameter, out string strValue)
        {
            if (info.Parameters.TryGetValue(parameter, out strValue))
            {
                return true;
            }
            strValue = "";
            return false;
        }

        private
        void setInfoParameterValue(QuadatoSystemInfo info, string parameter, bool bValue)
        {
            string strValue = bValue.ToString();

            setInfoParameterValue(info, parameter, strValue);
        }

        /// <summary>
        /// Gives false both when the key is missing and when the text is not a boolean;
        /// bool.TryParse ignores case, so "true" and "True" both parse.
        /// </summary>
        private
        bool getInfoParameterValue(QuadatoSystemInfo info, string parameter, out bool bValue)
        {
            string strValue;
            if (getInfoParameterValue(info, parameter, out strValue) &&
                bool.TryParse(strValue, out bValue))
            {
                return true;
            }

            bValue = false;
            return false;
        }

        private
        void setInfoParameterValue(QuadatoSystemInfo info, string parameter, long lValue)
        {
            string strValue = lValue.ToString();

            setInfoParameterValue(info, parameter, strValue);
        }

        /// <summary>
        /// A missing key and text that is not a valid long (such as "12a", or a number past long's
        /// range) both give 0 and false, so the caller cannot tell them apart.
        /// </summary>
        private
        bool getInfoParameterValue(QuadatoSystemInfo info, string parameter, out long lValue)
        {
            string strValue;
            if (getInfoParameterValue(info, parameter, out strValue) &&
                long.TryParse(strValue, out lValue))
            {
                return true;
            }

            lValue = 0;
            return false;
        }

        private
        void setInfoParameterValue(QuadatoSystemInfo info, string parameter, int nValue)
        {
            string strValue = nValue.ToString();

            setInfoParameterValue(info, parameter, strValue);
        }

        /// <summary>
        /// Works like the long overload but for int, so a Percent beyond int's range reads as 0.
        /// </summary>
        private
        bool getInfoParameterValue(QuadatoSystemInfo info, string parameter, out int nValue)
        {
            string strValue;
            if (getInfoParameterValue(info, parameter, out strValue) &&
                int.TryParse(strValue, out nValue))
            {
                return true;
            }

            nValue = 0;
            return false;
        }
        #endregion
    }
}
