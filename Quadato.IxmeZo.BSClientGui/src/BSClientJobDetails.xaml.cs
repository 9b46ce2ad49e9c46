/*
 * Lets the user limit when a queued batch job may start and choose how its project is opened. The
 * choices are read from, and written back to, string parameters of the Context passed in by the
 * host. init must run after Context is set: it parses the time, flag and projopenmodes parameters,
 * fills the open-mode combo box, and builds one StartEndTimeHelper that the two checkboxes and two
 * date pickers bind to in both directions. isValid checks the helper's times, and save writes the
 * controls back under the same parameter names, so a later init shows what the user chose.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

using Quadato.BatchServer.Client;
using Quadato.JalteviaApi.Base;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.ObsaDex.WPF.Interfaces;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.ComponentModel;
using Quadato.ObsaDex.WPF.Controls.Persistency;

namespace Quadato.IxmeZo.BSClientGui
{
    /// <summary>
    /// Interaction logic for BSClientJobdetails.xaml
    /// </summary>
    public partial class BSClientJobDetails : UserControl, IDialog
    {
        /// <summary>
        /// Stays null when the host passes something other than a Context, and init then takes its
        /// no-context branch.
        /// </summary>
        Context m_Context=null;
        /// <summary>
        /// Created by init and shared as DataContext by both checkboxes and both pickers, so it
        /// holds the live edited values that getErrorMessage reads.
        /// </summary>
        StartEndTimeHelper m_helper = null;

        private IDialogStateManager m_dlgStateMgr;
        private IDialogComponent m_IDialogComponent;

        public BSClientJobDetails()
        {
            InitializeComponent();
        }

        #region IDialog Members

        public string Caption
        {
            get
            {
                return Properties.Resources.JobDetailsDialogTitle;
            }
        }
            /// <summary>
            /// this value defines, if the dialog designed by this control is a tab sheet within another dialog or a complete dialog itself
            /// </summary>
        public bool IsTabsheet
        {
            get { return false; }
        }

        public object Context
        {
            set { m_Context = value as Context; }
        }

        public IDialogStateManager DialogStateManager
        {
            get
                {
                    return m_dlgStateMgr;
                }

            set
                {
                   m_dlgStateMgr = value;
                }
        }

        public IDialogComponent Component
        {
            get
        {
                return m_IDialogComponent;
        }

            set
            {
                m_IDialogComponent =value;
            }
    }
        /// <summary>
        /// Defaults are start now and end one day later, with both enabled; the Context then
        /// overrides them. Example: a non-null Context with no parameters gives no open-mode
        /// choices and a disabled combo, while the times keep their defaults.
        /// </summary>
        public void init()
        {
            DateTime d = DateTime.Now;
            DateTime? endDef = d.AddDays(1);

            Dictionary<BSBatchPrjReq, string> projOpenChoices = new Dictionary<BSBatchPrjReq, string>();

            DateTime? startVal = d;
            DateTime? endVal = endDef;
            bool? startSet = true;
            bool? endSet = true;
            
            if( m_Context != null )
            {
                string sVal = "";
                // StartBefore feeds the end time, the latest moment a job may start, shown in the
                // startBefore picker that is bound to EndTime.
                m_Context.GetParameter("StartBefore", ref sVal);
                DateTime dtVal;
                if( DateTime.TryParse(sVal, out dtVal))
                 {
                     endVal = dtVal;
                 }

                 sVal = "";
                 m_Context.GetParameter("StartBeforeMixed", ref sVal);
                 bool bMixed;
                 // A Mixed flag that parses as a bool, true or false alike, blanks the date so the
                 // picker shows no value; it is read after the date, so it wins over a parsed
                 // StartBefore.
                 if(sVal.Length > 0 && bool.TryParse(sVal, out bMixed))
                 {
                    endVal = null;
                 }

                 m_Context.GetParameter("StartAfter", ref sVal);
                 if (DateTime.TryParse(sVal, out dtVal))
                 {
                     startVal = dtVal;
                 }

                 sVal = "";
                 m_Context.GetParameter("StartAfterMixed", ref sVal);
                 if (sVal.Length > 0 && bool.TryParse(sVal, out bMixed))
                 {
                     startVal = null; 
                 }

                 string sAllParams = "projopenmodes";
                 foreach (string curName in m_Context.GetParameters())
                 {
                     // Every parameter whose name starts with projopenmodes, ignoring case, offers
                     // one open mode as an integer enum value. Only the four known modes are
                     // added, and Add throws if two such parameters name the same mode.
                     if (curName.ToLower().StartsWith(sAllParams))
                     {
                         sVal = "";
                         m_Context.GetParameter(curName, ref sVal);
                         int iVal;
                         if (int.TryParse(sVal, out iVal))
                         {
                             BSBatchPrjReq curOpenMode = (BSBatchPrjReq)iVal;
                             if (curOpenMode == BSBatchPrjReq.BSPROJOPEN_STANDARD)
                             {
                                 projOpenChoices.Add(BSBatchPrjReq.BSPROJOPEN_STANDARD, BSClientGui.Properties.Resources.ProjectModeCopy);
                             }
                             else if (curOpenMode == BSBatchPrjReq.BSPROJOPEN_EXCLUSIVE)
                             {
                                 projOpenChoices.Add(BSBatchPrjReq.BSPROJOPEN_EXCLUSIVE, BSClientGui.Properties.Resources.ProjectModeExclusive);
                             }
                             if (curOpenMode == BSBatchPrjReq.BSPROJOPEN_READONLY)
                             {
                                 projOpenChoices.Add(BSBatchPrjReq.BSPROJOPEN_READONLY, BSClientGui.Properties.Resources.ProjectModeReadOnly);
                             }
                             if (curOpenMode == BSBatchPrjReq.BSPROJOPEN_WRITABLE)
                             {
                                 projOpenChoices.Add(BSBatchPrjReq.BSPROJOPEN_WRITABLE, BSClientGui.Properties.Resources.ProjectModeWritable);
                             }
                         }
                     }
                 }
                 // The XAML shows each Value as text and uses each Key as SelectedValue, so
                 // SelectedValue is a BSBatchPrjReq.
                 cmbProjectOpenMode.ItemsSource = projOpenChoices;
                 sVal = "";
                 m_Context.GetParameter("ProjectOpenMode", ref sVal);
                    int opMode;
                    if (sVal.Length > 0 && int.TryParse(sVal, out opMode))
                    {
                        BSBatchPrjReq newOpMode = (BSBatchPrjReq)opMode;
                        cmbProjectOpenMode.SelectedValue = newOpMode;
                    }
                    // With fewer than two choices there is nothing to pick, so the combo is
                    // disabled; ProjectOpenModeEnabled, read next, overrides this either way.
                    if (projOpenChoices.Count < 2)
                    {
                        cmbProjectOpenMode.IsEnabled = false;
                    }
                    sVal = "";
                    m_Context.GetParameter("ProjectOpenModeEnabled", ref sVal);
                    bool bModeEnabled;
                    if (sVal.Length > 0 && bool.TryParse(sVal, out bModeEnabled))
                    {
                        cmbProjectOpenMode.IsEnabled = bModeEnabled;
                    }
                // DateTime.MinValue is read as no date and unticks the checkbox. A date blanked by
                // a Mixed flag is null, not MinValue, so its checkbox stays ticked. The Set
                // parameters below override both results when present.
                if(startVal == DateTime.MinValue)
                {
                    startSet = false;
                }
                if(endVal == DateTime.MinValue)
                {
                    endSet= false;
                }
                sVal = "";
                m_Context.GetParameter("StartBeforeSet", ref sVal);
                int startSetN;
                if (sVal.Length > 0 && int.TryParse(sVal, out startSetN))
                {
                    // 0 means unticked, 1 ticked, and any other integer (save writes 2) means the
                    // indeterminate checkbox state. StartBeforeSet drives the end flag, matching
                    // StartBefore above.
                    if (startSetN == 0)
                    {
                        endSet = false;
                    }
                    else if (startSetN == 1)
                    {
                        endSet = true;
                    }
                    else // null
                    {
                        endSet = null;
                    }
                }

                sVal = "";
                m_Context.GetParameter("StartAfterSet", ref sVal);
                if (sVal.Length > 0 && int.TryParse(sVal, out startSetN))
                {
                    if (startSetN == 0)
                    {
                        startSet = false;
                    }
                    else if (startSetN == 1)
                    {
                        startSet = true;
                    }
                    else // null
                    {
                        startSet = null;
                    }
                }
            }
            else
            {
                // Without a Context only exclusive and copy modes are offered, with copy
                // preselected; the times keep their defaults.
                projOpenChoices.Add(BSBatchPrjReq.BSPROJOPEN_EXCLUSIVE, BSClientGui.Properties.Resources.ProjectModeExclusive);
                projOpenChoices.Add(BSBatchPrjReq.BSPROJOPEN_STANDARD, BSClientGui.Properties.Resources.ProjectModeCopy);
                 cmbProjectOpenMode.ItemsSource = projOpenChoices;
    
                    cmbProjectOpenMode.SelectedValue = BSBatchPrjReq.BSPROJOPEN_STANDARD;
            }
            // Built only after all overrides, so the bindings start from the final values; the
            // TwoWay bindings push user edits back into it.
            m_helper = new StartEndTimeHelper(startVal, startSet, endVal, endSet);
            startBefore.DataContext = m_helper;
            startAfter.DataContext = m_helper;
            chbBeforeEnabled.DataContext = m_helper;
            chbAfterEnabled.DataContext = m_helper;
        }

        /// <summary>
        /// Returns true when there is an error, the reverse of bRetVal, and fills errormsg. Order
        /// is checked only when both flags are exactly true; an unticked or indeterminate box skips
        /// it, and so does a null time, because comparing with null is false. Example: start 10:00
        /// and end 09:00 on the same day gives the EndTimeLargerThanStart text.
        /// </summary>
        bool getErrorMessage(ref string errormsg)
        {
            errormsg = "";
            var bRetVal = true;
            if (m_helper.EndSet == true && m_helper.StartSet == true)
            {
                if (m_helper.EndTime < m_helper.StartTime)
                {
                    errormsg = BSClientGui.Properties.Resources.EndTimeLargerThanStart;

                    bRetVal = false;
                }
            }
            return !bRetVal;
        }
        /// <summary>
        /// Reports failure by throwing an Exception that carries the message, not by returning
        /// false, so the caller must catch it to show the text.
        /// </summary>
        public bool isValid()
        {
            string errormessage = "";
            if (getErrorMessage(ref errormessage))
            {
                throw (new System.Exception(errormessage));
            }
            return true;
        }

        public void reload()
        {
        }

        /// <summary>
        /// Writes nothing without a Context. Each tri-state checkbox maps to 0, 1 or 2 as init
        /// reads them, and a picker with no value forces 2. Dates are written with ToString in the
        /// current culture and parsed back by DateTime.TryParse in init, so both sides depend on
        /// the same culture.
        /// </summary>
        public void save()
        {
            if (m_Context != null)
            {
                int startSet;
                if (chbAfterEnabled.IsChecked == null)
                {
                    startSet = 2;
                }
                else
                {
                    if (chbAfterEnabled.IsChecked == true)
                    {
                        startSet = 1;
                    }
                    else
                    {
                        startSet = 0;
                    }
                }
                if (startAfter.Value == null)
                {
                    startSet = 2;
                }
                m_Context.AddParameter("StartAfterSet", startSet.ToString());
                m_Context.AddParameter("StartAfter", startAfter.Value.ToString());

                if (chbBeforeEnabled.IsChecked == null)
                {
                    startSet = 2;
                }
                else
                {
                    if (chbBeforeEnabled.IsChecked == true)
                    {
                        startSet = 1;
                    }
                    else
                    {
                        startSet = 0;
                    }
                }
                if (startBefore.Value == null)
                {
                    startSet = 2;
                }
                m_Context.AddParameter("StartBeforeSet", startSet.ToString());
                m_Context.AddParameter("StartBefore", startBefore.Value.ToString());

                // With no selection this method leaves ProjectOpenMode untouched; otherwise it
                // stores the enum as its integer value.
                if (cmbProjectOpenMode.SelectedValue != null)
                {
                    BSBatchPrjReq newOpMode = (BSBatchPrjReq)cmbProjectOpenMode.SelectedValue;
                    m_Context.AddParameter("ProjectOpenMode", ((int)newOpMode).ToString());
                }
            }
        }

        public void close()
        {
        }
        #endregion
    }

    /// <summary>
    /// Feeds a picker's IsEnabled from its checkbox: only a ticked box enables it, while unticked
    /// and indeterminate both disable it.
    /// </summary>
    public class TreeStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (((System.Nullable<bool>)value) == true)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }

    /// <summary>
    /// Holds the start and end times with their nullable enabled flags, where null is the
    /// indeterminate checkbox state. Each setter assigns a value and raises PropertyChanged only
    /// when it differs, so an unchanged value is not sent round the TwoWay bindings again.
    /// </summary>
    public class StartEndTimeHelper : INotifyPropertyChanged
    {
        private DateTime? m_Start;
        private DateTime? m_End;

        private bool? m_bStart;
        private bool? m_bEnd;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public StartEndTimeHelper( DateTime?start, bool?bStart, DateTime? end, bool?bEnd)
        {
            m_Start = start;
            m_End = end;

            m_bStart = bStart;
            m_bEnd = bEnd;
        }

        public bool? StartSet
        {
            get
            {
                return m_bStart;
            }
            set
            {
                if (m_bStart != value)
                {
                    m_bStart = value;
                    validateStart();
                    OnPropertyChanged("StartSet");
                }
            }
        }

        public bool? EndSet
        {
            get
            {
                return m_bEnd;
            }
            set
            {
                if (m_bEnd != value)
                {
                    m_bEnd = value;
                    validateEnd();
                    OnPropertyChanged("EndSet");
                }
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return m_Start;
            }
            set
            {
                if (m_Start != value)
                {
                    m_Start = value;
                    validateEnd();
                    OnPropertyChanged("StartTime");
                }
            }
        }

        public void validateStart()
        { 
        }
        public DateTime? EndTime
        {
            get
            {
                return m_End;
            }
            set
            {
                if (m_End != value)
                {
                    m_End = value;
                    validateStart();
                    OnPropertyChanged("EndTime");
                }
            }
        }

        public void validateEnd()
        { 
        }
    }
}
