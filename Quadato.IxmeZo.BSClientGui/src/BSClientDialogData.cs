/*
 * Keeps the job list shown in a batch-job dialog in step with job responses from the server.
 * AddOrChange, Remove and SetWorking update a master list of BSClientDialogDataItem rows and
 * recompute each waiting job's 1-based queue position. Collection exposes either that same list or
 * a filtered copy that FilterAllObjects builds from two user settings. The first AddOrChange or
 * Remove after construction or Cleanup reads those settings, and later calls keep the filtered
 * copy current by adding a matching new row or by rebuilding the copy. Each row derives its
 * display text, local times, project path and name, and per-action permission flags from its
 * response.
 */
using Quadato.DorvaLix.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Quadato.IxmeZo.BSClientGui
{
  public class BSClientDialogData : INotifyPropertyChanged, IDisposable
  {
    /// <summary>
    /// Filter flags cached from the user settings by FilterAllObjects; ObjectIsInFilter reads them,
    /// so they only reflect the settings once that method has run.
    /// </summary>
    private bool m_bShowMyJobsOnly = false;
    /// <summary>
    /// True when _Collection is a separate filtered copy of _CollectionWithAllElements; false when
    /// both fields refer to the same object, so changes to the full list show up in Collection
    /// directly.
    /// </summary>
    private bool m_bSeparateFilterList = false;
    private bool m_bShowWaitingJobsOnly = false;
    private bool _PercentVisible = false;
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #region Construction / Destruction

    public BSClientDialogData()
    {
    }

    ~BSClientDialogData()
    {
    }

    #endregion Construction / Destruction

    /// <summary>
    /// Copies a progress percentage onto every executing row whose user, project name and project
    /// path all match the given info, ignoring case; rows in any other state are left alone, and
    /// setting Percent also updates AtWork.
    /// </summary>
    public void SetWorking(MiveVio.EMultiuserMonitor.CollectedWorkingProjectInfo pInfo, MiveVio.EMultiuserMonitor.QuadatoSystemInfoAccess userDataInfo)
    {
      foreach (BSClientDialogDataItem itm in _CollectionWithAllElements)
      {
        if (itm.JobData != null)
        {
          if (itm.JobData.State == BatchServer.BSJobState.Executing)
          {
            if (System.String.Compare(itm.User, userDataInfo.User, true) == 0)
            {
              if (System.String.Compare(itm.ProjectName, pInfo.ProjectName, true) == 0)
              {
                if (System.String.Compare(itm.ProjectPath, pInfo.ProjectPath, true) == 0)
                {
                  itm.Percent = pInfo.Percent;
                }
              }
            }
          }
        }
      }
    }

    public void Remove(BatchServer.BSResponse response)
    {
      Remove(response.ID);
    }

    /// <summary>
    /// Removes every row with the given job ID from the full list and closes the gap in the queue
    /// numbering of the rows that come after it.
    /// </summary>
    public void Remove(string jobId)
    {
      // The first update after construction or Cleanup reads the filter settings and sets up
      // Collection before the list is changed.
      if (m_bReadSettings)
      {
        m_bReadSettings = false;
        FilterAllObjects();
      }

      // y is the index of the next row to examine; x counts how many removed rows were waiting,
      // which is how far the queue positions of later rows must move up.
      int y = 0;
      int x = 0;
      while (y < _CollectionWithAllElements.Count)
      {
        var val = _CollectionWithAllElements[y];
        if(jobId == val.JobData.ID)
        {
          if(val.JobData.State == BatchServer.BSJobState.Waiting)
          {
            ++x;
          }
          // The index is not advanced after a removal, because the next row has shifted into slot
          // y; duplicates of the same ID are therefore removed as well.
          _CollectionWithAllElements.Remove(val);
        }
        else
        {
          ++y;
          // Example: waiting rows numbered 1, 2, 3 with number 2 removed give x = 1, so the last
          // row becomes 2. Non-waiting rows hold 0, and the setter ignores the resulting negative
          // value because they are not waiting, so they stay at 0.
          val.OrderNumber -= x;
        }
      }

      // The filtered copy does not share the removal, so it is rebuilt from the full list.
      if(m_bSeparateFilterList)
      {
        FilterAllObjects();
      }
    }

    /// <summary>
    /// Updates the row whose job ID matches the response or appends a new one, renumbering all
    /// waiting rows 1, 2, 3 in list order and giving every other row 0.
    /// </summary>
    public void AddOrChange(BatchServer.BSResponse response)
    {
      if (m_bReadSettings)
      {
        m_bReadSettings = false;
        FilterAllObjects();
      }

      int y = 0;
      // Stays true only when no existing row has the response's ID, meaning a new row must be
      // appended.
      bool bSomethingChanged = true;
      foreach (BSClientDialogDataItem val in _CollectionWithAllElements)
      {
        if (val.JobData != null)
        {
          if (response.ID == val.JobData.ID)
          {
            bSomethingChanged = false;
            val.fillFromJob(response);
          }

          // The check comes after fillFromJob, so a row that has just left the Waiting state drops
          // to 0 and the rows behind it move up in the same pass.
          if (val.JobData.State == BatchServer.BSJobState.Waiting)
          {
            ++y;
            val.OrderNumber = y;
          }
          else
          {
            val.OrderNumber = 0;
          }
        }
      }

      // A new row goes to the end, so with three waiting rows a new waiting job gets position 4; a
      // new job that is not waiting keeps 0, because the OrderNumber setter rejects nonzero values
      // for it.
      if (bSomethingChanged)
      {
        BSClientDialogDataItem newitem = new BSClientDialogDataItem();
        newitem.fillFromJob(response);
        _CollectionWithAllElements.Add(newitem);

        ++y;
        newitem.OrderNumber = y;

        // A new row only has to be added to the filtered copy; without a separate list, adding it
        // to the full list already shows it in Collection.
        if (ObjectIsInFilter(newitem))
        {
          if (m_bSeparateFilterList)
          {
            _Collection.Add(newitem);
          }
        }
      }
      else
      {
        // An existing row's state may have changed (for example it stopped waiting), so the
        // filtered copy is rebuilt to add or drop it.
        if(m_bSeparateFilterList)
        {
          FilterAllObjects();
        }
      }
    }

    /// <summary>
    /// Re-reads both filter settings on every call. For each combination of the two flags it either
    /// builds a new filtered ItemCollection or points Collection at the full list, then raises a
    /// change for Collection so bindings pick up the new object.
    /// </summary>
    public void FilterAllObjects()
    {
      Settings m_Settings = new Settings();
      m_bShowMyJobsOnly = m_Settings.GetBoolSetting("USER.Quadato@BSClientLog.ShowMyJobsOnly", 0);
      m_bShowWaitingJobsOnly = m_Settings.GetBoolSetting("USER.Quadato@BSClientLog.ShowWaitingJobsOnly", 0);

      if (m_bShowMyJobsOnly && !m_bShowWaitingJobsOnly)
      {
        m_bSeparateFilterList = true;
        IEnumerable<BSClientDialogDataItem> ItemsFiltered = _CollectionWithAllElements.Where(iiTem => iiTem.User == ClientReceiver.Instance.CurrentUser);
        // The filtered copy holds references to the same row objects, so per-row property changes
        // reach both lists, but adding or removing rows does not.
        _Collection = new ItemCollection(ItemsFiltered);
      }
      else if (!m_bShowMyJobsOnly && m_bShowWaitingJobsOnly)
      {
        m_bSeparateFilterList = true;
        IEnumerable<BSClientDialogDataItem> ItemsFiltered = _CollectionWithAllElements.Where(iiTem => iiTem.JobData.State == BatchServer.BSJobState.Waiting);
        _Collection = new ItemCollection(ItemsFiltered);
      }
      else if (m_bShowMyJobsOnly && m_bShowWaitingJobsOnly)
      {
        m_bSeparateFilterList = true;

        IEnumerable<BSClientDialogDataItem> ItemsFiltered = _CollectionWithAllElements.Where(iiTem => 
          { 
            if (iiTem.User == ClientReceiver.Instance.CurrentUser && iiTem.JobData.State == BatchServer.BSJobState.Waiting)
            {
              return true;
            }
            return false;
          }
        );
        _Collection = new ItemCollection(ItemsFiltered);
      }
      else
      {
        // With neither filter active, both fields refer to one object, so later additions and
        // removals need no rebuild.
        m_bSeparateFilterList = false;
        _Collection = _CollectionWithAllElements;
      }

      // Raised in every branch, because _Collection may now be a different instance than the one
      // the view is bound to.
      OnPropertyChanged("Collection");
    }

    /// <summary>
    /// Applies the same test as FilterAllObjects to a single row, using the flags cached by the
    /// last FilterAllObjects call; with neither flag set, every row passes.
    /// </summary>
    private bool ObjectIsInFilter(BSClientDialogDataItem item)
    {
      if (m_bShowMyJobsOnly && !m_bShowWaitingJobsOnly)
      {
        if (item.User == ClientReceiver.Instance.CurrentUser)
        {
          return true;
        }
        return false;
      }
      else if (!m_bShowMyJobsOnly && m_bShowWaitingJobsOnly)
      {
        if (item.JobData.State == BatchServer.BSJobState.Waiting)
        {
          return true;
        }
        return false;
      }
      else if (m_bShowMyJobsOnly && m_bShowWaitingJobsOnly)
      {
        if (item.User == ClientReceiver.Instance.CurrentUser && item.JobData.State == BatchServer.BSJobState.Waiting)
        {
          return true;
        }
        return false;
      }

      return true;
    }

    public string StatusText
    {
      get { return this._StatusText; }
      set
      {
        if (_StatusText != value)
        {
          _StatusText = value;
          OnPropertyChanged("StatusText");
        }
      }
    }

    public string QuadatoStatusText
    {
      get { return this._QuadatoStatusText; }
      set
      {
        if (_QuadatoStatusText != value)
        {
          _QuadatoStatusText = value;
          OnPropertyChanged("QuadatoStatusText");
        }
      }
    }

    public string InitStatusText
    {
      get { return this._InitStatusText; }
      set
      {
        if (_InitStatusText != value)
        {
          _InitStatusText = value;
          OnPropertyChanged("InitStatusText");
        }
      }
    }

    /// <summary>
    /// Maps the PercentVisible flag to Visible when true and Collapsed when false.
    /// </summary>
    public Visibility PercentVisibility
    {
      get
      {
        if (_PercentVisible)
        {
          return Visibility.Visible;
        }
        return Visibility.Collapsed;
      }
    }

    public bool PercentVisible
    {
      get { return this._PercentVisible; }
      set
      {
        if (_PercentVisible != value)
        {
          _PercentVisible = value;
          OnPropertyChanged("PercentVisible");
          OnPropertyChanged("PercentVisibility");
        }
      }
    }

    public string LocalSystemState
    {
      get
      {
        return _LocalSystemState;
      }
      set
      {
        if (_LocalSystemState != value)
        {
          _LocalSystemState = value;
          OnPropertyChanged("LocalSystemState");
        }
      }
    }

    /// <summary>
    /// One row of the job list, filled from a server response by fillFromJob. Its setters raise
    /// change events only for real changes, and the Can* flags are recomputed on every read from
    /// the job's state and from whether the current client may change this row's user.
    /// </summary>
    public class BSClientDialogDataItem : INotifyPropertyChanged
    {
      #region Construction / Destruction

      public BSClientDialogDataItem()
      {
      }

      #endregion Construction / Destruction

      /// <summary>
      /// Stores the response and derives all display fields from it; when the response is null,
      /// processing stops after JobData is cleared and every other field keeps its previous value.
      /// </summary>
      public void fillFromJob(BatchServer.BSResponse response)
      {
        JobData = response;

        if (_JobData == null)
        {
          return;
        }

        // fill the variables
        JobResult = _JobData.ResponseMessage;

        // get the job-state
        string jobState;
        // Translates the job state into localized text, and unknown states show the same text as
        // None.
        switch (_JobData.State)
        {
          case BatchServer.BSJobState.Processed:
            jobState = Properties.Resources.Processed;
            break;
          case BatchServer.BSJobState.Failed:
            jobState = Properties.Resources.Failed;
            break;
          case BatchServer.BSJobState.Executing:
            jobState = Properties.Resources.Executing;
            break;
          case BatchServer.BSJobState.None:
            jobState = Properties.Resources.None;
            break;
          case BatchServer.BSJobState.Waiting:
            jobState = Properties.Resources.Waiting;
            break;
          case BatchServer.BSJobState.Stopped:
            jobState = Properties.Resources.Stopped;
            break;
          case BatchServer.BSJobState.Canceling:
            jobState = Properties.Resources.Canceling;
            break;
          case BatchServer.BSJobState.Canceled:
            jobState = Properties.Resources.Canceled;
            break;
          default:
            jobState = Properties.Resources.None;
            break;
        }

        BatchServer.BSJobAccess jobAccess = new BatchServer.BSJobAccess(response);

        // fill the values into member variables
        JobState = jobState;
        JobTitle = jobAccess.Name;

        // DateTime.MinValue is kept as the marker for an unset time, while any real time is
        // converted to local time for display.
        if (_JobData.StartTime == DateTime.MinValue)
        {
          StartTime = DateTime.MinValue;
        }
        else
        {
          StartTime = _JobData.StartTime.ToLocalTime();
        }

        if (_JobData.EndTime == DateTime.MinValue)
        {
          EndTime = DateTime.MinValue;
        }
        else
        {
          EndTime = _JobData.EndTime.ToLocalTime();
        }

        // The start window limits use their own Set flags instead of the MinValue test, but an
        // unset limit is stored as MinValue the same way.
        if (!_JobData.StartBeforeSet)
        {
          StartBefore = DateTime.MinValue;
        }
        else
        {
          StartBefore = _JobData.StartBefore.ToLocalTime();
        }

        if (!_JobData.StartAfterSet)
        {
          StartAfter = DateTime.MinValue;
        }
        else
        {
          StartAfter = _JobData.StartAfter.ToLocalTime();
        }

        // Progress only applies while executing; resetting it to 0 here also clears AtWork. An
        // executing row keeps its last percent until SetWorking updates it.
        if (_JobData.State != BatchServer.BSJobState.Executing)
        {
          Percent = 0;
        }

        // split the project-path and project name
        string tmpNoFilename = "";
        // Splits the substituted project path at the last backslash and strips the extension at
        // the last dot; for example, D:\Data\Line1.ext gives path D:\Data and name Line1. A value
        // without a backslash leaves the path empty.
        string tmpFilename = PathMap.SubstitutePath(jobAccess.ProjectName);
        try
        {
          if (tmpFilename != null)
          {
            int index = tmpFilename.LastIndexOf(@"\");
            if (index >= 0)
            {
              tmpNoFilename = tmpFilename.Substring(0, index);
              tmpFilename = tmpFilename.Substring(index + 1);
            }

            index = tmpFilename.LastIndexOf(".");
            if (index >= 0)
            {
              tmpFilename = tmpFilename.Substring(0, index);
            }
          }
        }
        catch (Exception)
        {
        }

        // If the substituted path was null, ProjectName becomes null and ProjectPath empty; any
        // exception during the split leaves whatever the two strings held at that point.
        ProjectPath = tmpNoFilename;
        ProjectName = tmpFilename;

        User = jobAccess.UserDisplayName;
      }

      public event PropertyChangedEventHandler PropertyChanged;
      protected virtual void OnPropertyChanged(string propertyName)
      {
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
      }

      private string _ProjectName = System.String.Empty;

      public string ProjectName
      {
        get { return this._ProjectName; }
        set
        {
          if (_ProjectName != value)
          {
            _ProjectName = value;
            OnPropertyChanged("ProjectName");
          }
        }
      }

      private string _User = System.String.Empty;
      /// <summary>
      /// The permission flags depend on the user through UserCanChange, so a new user raises change
      /// events for all of them.
      /// </summary>
      public string User
      {
        get { return this._User; }
        set
        {
          if (_User != value)
          {
            _User = value;
            OnPropertyChanged("User");
            OnPropertyChanged("CanDelete");
            OnPropertyChanged("CanStop");
            OnPropertyChanged("CanCancel");
            OnPropertyChanged("CanContinue");
            OnPropertyChanged("CanChange");
          }
        }
      }

      private string _JobTitle = System.String.Empty;
      public string JobTitle
      {
        get { return this._JobTitle; }
        set
        {
          if (_JobTitle != value)
          {
            _JobTitle = value;
            OnPropertyChanged("JobTitle");
          }
        }
      }

      private int _OrderNumber = 0;
      /// <summary>
      /// Holds the 1-based position among waiting jobs, with 0 for jobs that are not waiting.
      /// </summary>
      public int OrderNumber
      {
        get { return this._OrderNumber; }
        set
        {
          bool bWithProperty = false;

          // 0 is always accepted; a nonzero value is silently ignored unless the row's job is
          // currently waiting, which is why negative or stale positions never reach non-waiting
          // rows.
          if (value == 0)
          {
            bWithProperty = true;
          }
          else if (JobData != null)
          {
            if (JobData.State == BatchServer.BSJobState.Waiting)
            {
              bWithProperty = true;
            }
          }

          if (bWithProperty)
          {
            if (_OrderNumber != value)
            {
              _OrderNumber = value;
              // OrderNo is derived from this value, so its binding must be notified too.
              OnPropertyChanged("OrderNo");
              OnPropertyChanged("OrderNumber");
            }
          }
        }
      }

      /// <summary>
      /// Shows the queue position as text, using an empty string for 0 so rows that are not waiting
      /// show no number.
      /// </summary>
      public string OrderNo
      {
        get
        {
          if(_OrderNumber == 0)
          {
            return "";
          }
          return _OrderNumber.ToString();
        }
      }

      private DateTime _StartAfter = DateTime.MinValue;
      public DateTime StartAfter
      {
        get { return this._StartAfter; }
        set
        {
          if (_StartAfter != value)
          {
            _StartAfter = value;
            OnPropertyChanged("StartAfter");
          }
        }
      }

      private DateTime _StartBefore = DateTime.MinValue;
      public DateTime StartBefore
      {
        get { return this._StartBefore; }
        set
        {
          if (_StartBefore != value)
          {
            _StartBefore = value;
            OnPropertyChanged("StartBefore");
          }
        }
      }

      private DateTime _StartTime = DateTime.MinValue;
      public DateTime StartTime
      {
        get { return this._StartTime; }
        set
        {
          if (_StartTime != value)
          {
            _StartTime = value;
            OnPropertyChanged("StartTime");
          }
        }
      }

      private DateTime _EndTime = DateTime.MinValue;
      public DateTime EndTime
      {
        get { return this._EndTime; }
        set
        {
          if (_EndTime != value)
          {
            _EndTime = value;
            OnPropertyChanged("EndTime");
          }
        }
      }

      private string _JobState = "";
      public string JobState
      {
        get { return this._JobState; }
        set
        {
          if (_JobState != value)
          {
            _JobState = value;
            OnPropertyChanged("JobState");
            OnPropertyChanged("CanDelete");
            OnPropertyChanged("CanStop");
            OnPropertyChanged("CanCancel");
            OnPropertyChanged("CanContinue");
            OnPropertyChanged("CanChange");
          }
        }
      }

      private string _JobResult = "";
      public string JobResult
      {
        get { return this._JobResult; }
        set
        {
          if (_JobResult != value)
          {
            _JobResult = value;
            OnPropertyChanged("JobResult");
          }
        }
      }

      private string _ProjectPath = System.String.Empty;
      public string ProjectPath
      {
        get { return this._ProjectPath; }
        set
        {
          if (_ProjectPath != value)
          {
            _ProjectPath = value;
            OnPropertyChanged("ProjectPath");
          }
        }
      }

      private int _Percent = 0;
      /// <summary>
      /// AtWork follows Percent, so it is true for any positive value and false for 0 or negative
      /// values.
      /// </summary>
      public int Percent
      {
        get { return this._Percent; }
        set
        {
          if (_Percent != value)
          {
            _Percent = value;
            if (_Percent > 0)
            {
              AtWork = true;
            }
            else
            {
              AtWork = false;
            }
            OnPropertyChanged("Percent");
          }
        }
      }

      private bool _AtWork = false;
      public bool AtWork
      {
        get { return this._AtWork; }
        set
        {
          if (_AtWork != value)
          {
            _AtWork = value;
            OnPropertyChanged("AtWork");
          }
        }
      }

      private BatchServer.BSResponse _JobData = null;
      /// <summary>
      /// Compared by reference, so assigning a new response object always re-raises the permission
      /// flags, even when its state is unchanged.
      /// </summary>
      public BatchServer.BSResponse JobData
      {
        get { return this._JobData; }
        set
        {
          if ((object)_JobData != (object)value)
          {
            _JobData = value;
            OnPropertyChanged("CanDelete");
            OnPropertyChanged("CanStop");
            OnPropertyChanged("CanCancel");
            OnPropertyChanged("CanContinue");
            OnPropertyChanged("CanChange");
          }
        }
      }

      /// <summary>
      /// Deletion is allowed for every state except Executing, Canceling and None, and only when
      /// the client may change this row's user; the other Can* flags follow the same pattern with
      /// their own sets of states.
      /// </summary>
      public bool CanDelete
      {
        get
        {
          if (JobData != null)
          {
            if (   JobData.State == BatchServer.BSJobState.Stopped
                || JobData.State == BatchServer.BSJobState.Waiting
                || JobData.State == BatchServer.BSJobState.Canceled
                || JobData.State == BatchServer.BSJobState.Failed
                || JobData.State == BatchServer.BSJobState.Processed
                )
            {
              if (ClientReceiver.Instance.UserCanChange(User))
              {
                return true;
              }
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Only a waiting job can be stopped.
      /// </summary>
      public bool CanStop
      {
        get
        {
          if (JobData != null)
          {
            if (JobData.State == BatchServer.BSJobState.Waiting)
            {
              if (ClientReceiver.Instance.UserCanChange(User))
              {
                return true;
              }
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Both running and waiting jobs can be canceled.
      /// </summary>
      public bool CanCancel
      {
        get
        {
          if (JobData != null)
          {
            if (   JobData.State == BatchServer.BSJobState.Executing
                || JobData.State == BatchServer.BSJobState.Waiting
                )
            {
              if (ClientReceiver.Instance.UserCanChange(User))
              {
                return true;
              }
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Only a stopped job can be continued.
      /// </summary>
      public bool CanContinue
      {
        get
        {
          if (JobData != null)
          {
            if (JobData.State == BatchServer.BSJobState.Stopped)
            {
              if (ClientReceiver.Instance.UserCanChange(User))
              {
                return true;
              }
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Changing is limited to stopped and waiting jobs, the same states as CanStop and
      /// CanContinue combined.
      /// </summary>
      public bool CanChange
      {
        get
        {
          if (JobData != null)
          {
            if (   JobData.State == BatchServer.BSJobState.Stopped
                || JobData.State == BatchServer.BSJobState.Waiting
                )
            {
              if (ClientReceiver.Instance.UserCanChange(User))
              {
                return true;
              }
            }
          }
          return false;
        }
      }
    }

    /// <summary>
    /// Either the full list or a filtered copy, depending on the last FilterAllObjects call; the
    /// instance can be replaced, which is announced by a change for Collection.
    /// </summary>
    public ItemCollection Collection
    {
      get { return _Collection; }
    }
    public class ItemCollection : ObservableCollection<BSClientDialogDataItem>
    {
      public ItemCollection()
      { }

      public ItemCollection(IEnumerable<BSClientDialogDataItem> source)
        : base(source)
      { }
    }

    /// <summary>
    /// Starts as a separate empty list until the first FilterAllObjects call replaces it or points
    /// it at the full list.
    /// </summary>
    private ItemCollection _Collection = new ItemCollection();
    /// <summary>
    /// The master list of all known jobs; all updates are applied here first.
    /// </summary>
    private ItemCollection _CollectionWithAllElements = new ItemCollection();

    /// <summary>
    /// When true, the next AddOrChange or Remove calls FilterAllObjects before changing anything;
    /// it starts true and Cleanup sets it again.
    /// </summary>
    private bool m_bReadSettings = true;

    private string _StatusText = System.String.Empty;
    private string _QuadatoStatusText = System.String.Empty;
    private string _InitStatusText = System.String.Empty;
    private string _LocalSystemState = System.String.Empty;

    #region IDisposable Members

    public void Dispose()
    {
    }

    /// <summary>
    /// Empties both lists and marks the settings for re-reading on the next update. Fields are
    /// written directly, so no PropertyChanged is raised, and QuadatoStatusText and InitStatusText
    /// keep their values.
    /// </summary>
    public void Cleanup()
    {
      m_bReadSettings = true;
      _StatusText = System.String.Empty;
      _LocalSystemState = System.String.Empty;

      _Collection.Clear();
      _CollectionWithAllElements.Clear();
    }

    #endregion IDisposable Members
  }
}
