/*
 * Serves as the serializable wire message for the monitor contract: an int operation code plus a
 * flat string-to-string parameter map. QuadatoSystemInfoAccess packs typed fields into the map and
 * reads them back; this class knows no keys.
 */
using System;
using System.Collections.Generic;

namespace Quadato.MiveVio.EMultiuserMonitor
{
    [Serializable]
    public class QuadatoSystemInfo
    {
        #region properties
        public
        int OperationType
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
        Dictionary<string, string> Parameters
        {
            get
            {
                return m_mapParameters;
            }
            set
            {
                m_mapParameters = value;
            }
        }
        #endregion

        #region constructors
        public
        QuadatoSystemInfo()
        {
        }

        /// <summary>
        /// Copies the dictionary reference, not its entries, so both objects share one map, and an
        /// edit or reset on either shows in the other. A null source leaves code 0 and an empty
        /// map.
        /// </summary>
        public
        QuadatoSystemInfo(QuadatoSystemInfo info)
        {
            if (info == null)
            {
                return;
            }

            m_nInfoType = info.OperationType;
            m_mapParameters = info.Parameters;
        }
        #endregion

        #region methods
        public
        void reset()
        {
            m_nInfoType = 0;
            m_mapParameters.Clear();
        }

        protected
        int m_nInfoType;
        protected
        Dictionary<string, string> m_mapParameters = new Dictionary<string, string>();
        #endregion
    }
}
