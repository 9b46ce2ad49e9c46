/*
 * Data types exchanged between batch-server client, service and queues: state, command and
 * job-state enums, a version record, a server status record, jobs with a name/value parameter
 * list, responses that extend jobs, and commands. BSJobAccess wraps a BSJob and exposes typed
 * properties over its parameter list, storing every value as a string and parsing it back on read.
 * A missing or unparsable value yields a default rather than an error. Jobs, parameters, responses
 * and commands are data contracts; the version and status records are marked Serializable.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Quadato.BatchServer
{
  /// <summary>
  /// Lifecycle state of the batch server as a whole; Undefined (0) is what a new BSServerResponse
  /// starts with.
  /// </summary>
  public enum BSBatchServerState
  {
    Undefined = 0,
    Starting,
    Ready,
    Stopping,
    Stopped,
    Shuttingdown,
    Shutdown,
    Error,
    Running,
    NotResponding,
    Paused,
    Pausing,
    ProjectChanged
  }

  /// <summary>
  /// State of the server process that executes jobs, reported separately from BSBatchServerState.
  /// </summary>
  public enum BSServerState
  {
    Undefined = 0,
    Starting,
    Ready,
    ExecutingJob,
    Shuttingdown,
    Shutdown,
    Error,
    Stopped,
    ProcessingQuadato,
  }

  /// <summary>
  /// Kind of a BSCommand; None (0) is what the parameterless BSCommand constructor sets.
  /// </summary>
  public enum BSCommandType
  {
    None = 0,
    Continue,
    Cancel,
    Stop,
    Remove,
    ResponseReadByOwner,
    StopQuadatoServer,
    ContinueQuadatoServer,
    UpdateDateTime,
    Delete,
    Pause,
    Resume,
  }

  /// <summary>
  /// Progress of a job as carried in BSResponse.State; None (0) is set by the BSResponse
  /// constructors that take no other response.
  /// </summary>
  public enum BSJobState
  {
    None = 0,
    Waiting,
    Executing,
    Processed,
    Stopped,
    Canceling,
    Canceled,
    Failed,
    Removed,
    Back,
    Queue,
    FinishedWithErrors,
    FinishedButError,
  }

  /// <summary>
  /// Stored in a job's parameter list as its integer text, so reordering members changes what
  /// stored values mean; an absent entry reads back as None (0).
  /// </summary>
  public enum BSJobProjectOpenMode
  {
    None = 0,
    ReadOnly,
    Exclusive,
  }

  [Serializable]
  public class QuadatoBatchServerVersion
  {
    public QuadatoBatchServerVersion()
    {
      Major = 0;
      Minor = 0;
      Build = 0;
      Revision = 0;
      ProductVersion = "";
    }

    public QuadatoBatchServerVersion(int major, int minor, int build, int revision, string strProductVersion)
    {
      Major = major;
      Minor = minor;
      Build = build;
      Revision = revision;
      ProductVersion = strProductVersion;
    }

    /// <summary>
    /// Field-by-field copy of another version; a null argument throws.
    /// </summary>
    public QuadatoBatchServerVersion(QuadatoBatchServerVersion version)
    {
      Major = version.Major;
      Minor = version.Minor;
      Build = version.Build;
      Revision = version.Revision;
      ProductVersion = version.ProductVersion;
    }

    /// <summary>
    /// Takes the four parts from System.Version, where Build and Revision are -1 when not
    /// specified; ProductVersion stays at its default null.
    /// </summary>
    public QuadatoBatchServerVersion(System.Version version)
    {
      Major = version.Major;
      Minor = version.Minor;
      Build = version.Build;
      Revision = version.Revision;
    }

    public int Major { get; set; }
    public int Minor { get; set; }
    public int Build { get; set; }
    public int Revision { get; set; }
    public string ProductVersion { get; set; }
  };

  /// <summary>
  /// Status snapshot combining both state machines, their messages, the job file server path and
  /// version information; strings start empty and BatchServerVersion starts null.
  /// </summary>
  [Serializable]
  public class BSServerResponse
  {
    public BSServerResponse()
    {
      BatchServerState = BSBatchServerState.Undefined;
      ServerState = BSServerState.Undefined;
      BatchServerMessage = "";
      ServerMessage = "";
      JobFileServerPath = "";
      QuadatoServerVersion = "";
      BatchServerVersion = null;
    }

    public BSBatchServerState BatchServerState { get; set; }
    public BSServerState ServerState { get; set; }
    public String BatchServerMessage { get; set; }
    public String ServerMessage { get; set; }
    public String JobFileServerPath { get; set; }
    public String QuadatoServerVersion { get; set; }
    public QuadatoBatchServerVersion BatchServerVersion { get; set; }
  }

  /// <summary>
  /// KnownType lets a BSResponse travel wherever a BSJob is declared, such as the SendJob
  /// operation.
  /// </summary>
  [DataContract]
  [KnownType(typeof(BSResponse))]
  public class BSJob
  {
    /// <summary>
    /// Named string parameters; BSJobAccess searches them linearly and uses the first entry with a
    /// matching name.
    /// </summary>
    protected List<ParamValuePair> m_mapParameters = new List<ParamValuePair>();

    public BSJob()
    {
      // Every new job gets a fresh GUID string as its ID, while the copy constructor keeps the
      // source's ID.
      ID = System.Guid.NewGuid().ToString();
      StartAfterSet = false;
      StartBeforeSet = false;
    }

    /// <summary>
    /// Shallow copy: the parameter list object is shared, so parameters set through either job
    /// appear in both.
    /// </summary>
    public BSJob(BSJob baseJob)
    {
      ID = baseJob.ID;
      m_mapParameters = baseJob.m_mapParameters;
      StartAfterSet = baseJob.StartAfterSet;
      StartAfter = baseJob.StartAfter;
      StartBeforeSet = baseJob.StartBeforeSet;
      StartBefore = baseJob.StartBefore;
      StartTime = baseJob.StartTime;
      EndTime = baseJob.EndTime;
    }

    [DataMember()]
    public string ID { get; set; }
    [DataMember()]
    public Boolean StartAfterSet { get; set; }
    [DataMember()]
    public DateTime StartAfter { get; set; }
    [DataMember()]
    public Boolean StartBeforeSet { get; set; }
    [DataMember()]
    public DateTime StartBefore { get; set; }
    [DataMember()]
    public DateTime StartTime { get; set; }
    [DataMember()]
    public DateTime EndTime { get; set; }
    /// <summary>
    /// Exposes the list itself rather than a copy; assigning replaces the list that every
    /// BSJobAccess accessor reads and writes.
    /// </summary>
    [DataMember()]
    public List<ParamValuePair> Parameters
    {
      get { return this.m_mapParameters; }
      set { m_mapParameters = value; }
    }
  };

  [DataContract]
  public class ParamValuePair
  {
    [DataMember()]
    public string Parameter { get; set; }

    [DataMember()]
    public string Value { get; set; }
  }

  /// <summary>
  /// Typed view over a BSJob: each property reads or writes either a BSJob member or a named entry
  /// in its parameter list. With no job wrapped, setters do nothing and getters return empty
  /// strings, None, false or the UTC-converted DateTime.MinValue, except CompleteProject, which
  /// returns true.
  /// </summary>
  public class BSJobAccess
  {
    private BSJob m_Job;

    public BSJobAccess()
    {
      m_Job = new BSJob();
    }

    /// <summary>
    /// Wraps the given job without copying, so changes here are visible to every other holder of
    /// that job; a null job is accepted.
    /// </summary>
    public BSJobAccess(BSJob job)
    {
      m_Job = job;
    }
    
    /// <summary>
    /// Shares the other accessor's job rather than copying it.
    /// </summary>
    public BSJobAccess(BSJobAccess baseJob)
    {
      m_Job = baseJob.m_Job;
    }

    public BSJob Job
    {
      get { return m_Job; }
      set { m_Job = value; }
    }

    public String ID
    {
      get
      {
        if (m_Job != null)
          return m_Job.ID;
        else
          return "";
      }
      set
      {
        if (m_Job != null)
          m_Job.ID = value;
      }
    }

    public String User
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "User", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "User", value);
      }
    }

    public String UserName
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "UserName", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "UserName", value);
      }
    }
    
    /// <summary>
    /// Joins User and UserName with a space, leaving the space out when UserName is empty; e.g.
    /// User "A" with UserName "B" gives "A B", and with no UserName just "A".
    /// </summary>
    public String UserDisplayName
    {
      get
      {
        String strDisplayName = User;
        String strUserName = UserName;
        if (strUserName != null && strUserName.Length > 0)
          strDisplayName += (" " + strUserName);

        return strDisplayName;
      }
    }

    public String Phone
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "Phone", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "Phone", value);
      }
    }

    public String Email
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "Email", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "Email", value);
      }
    }

    public String Name
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "Name", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "Name", value);
      }
    }

    public String ProjectName
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "ProjectName", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "ProjectName", value);
      }
    }

    /// <summary>
    /// Stored as the enum's integer text; e.g. Exclusive is written as "2" and read back through
    /// int parsing. Missing or non-numeric text reads as None, and an out-of-range number is cast
    /// unchanged.
    /// </summary>
    public BSJobProjectOpenMode ProjectOpenMode
    {
      get
      {
        int nValue = 0;
        if (m_Job != null)
          getParameterValue(m_Job, "ProjectOpenMode", out nValue);
        return (BSJobProjectOpenMode)nValue;
      }
      set
      {
        if (m_Job != null)
        {
          int nValue = (int)value;
          setParameterValue(m_Job, "ProjectOpenMode", nValue);
        }
      }
    }

    public bool StartAfterSet
    {
      get
      {
        return m_Job != null && m_Job.StartAfterSet;
      }
      set
      {
        if (m_Job != null)
          m_Job.StartAfterSet = value;
      }
    }

    /// <summary>
    /// The fallback is DateTime.MinValue passed through ToUniversalTime, giving a UTC-kind value;
    /// the other date properties and the DateTime parameter reader use the same fallback.
    /// </summary>
    public DateTime StartAfter 
    {
      get 
      { 
        if (m_Job != null)
          return m_Job.StartAfter;
        else 
          return DateTime.MinValue.ToUniversalTime(); 
      }
      set 
      { 
        if (m_Job != null)
          m_Job.StartAfter = value;
      }
    }

    public bool StartBeforeSet
    {
      get
      {
        return m_Job != null && m_Job.StartBeforeSet;
      }
      set
      {
        if (m_Job != null)
          m_Job.StartBeforeSet = value;
      }
    }

    public DateTime StartBefore 
    {
      get 
      {
        if (m_Job != null)
          return m_Job.StartBefore;
        else 
          return DateTime.MinValue.ToUniversalTime(); 
      }
      set 
      {
        if (m_Job != null)
          m_Job.StartBefore = value;
      }
    }

    public DateTime StartTime 
    {
      get 
      {
        if (m_Job != null)
          return m_Job.StartTime;
        else 
          return DateTime.MinValue.ToUniversalTime(); 
      }
      set 
      {
        if (m_Job != null)
          m_Job.StartTime = value;
      }
    }

    public DateTime EndTime 
    {
      get 
      {
        if (m_Job != null)
          return m_Job.EndTime;
        else 
          return DateTime.MinValue.ToUniversalTime(); 
      }
      set 
      {
        if (m_Job != null)
          m_Job.EndTime = value;
      }
    }

    public String SelectionFilter
    {
      get
      {
        String strValue = "";
        if (m_Job != null)
          getParameterValue(m_Job, "SelectionFilter", out strValue);
        return strValue;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "SelectionFilter", value);
      }
    }

    /// <summary>
    /// Defaults to true: a missing entry, text that bool.TryParse rejects, or no wrapped job all
    /// give true. Only stored text that parses as false gives false.
    /// </summary>
    public Boolean CompleteProject
    {
      get
      {
        Boolean bValueSet = true;
        if (m_Job != null && !getParameterValue(m_Job, "CompleteProject", out bValueSet))
          bValueSet = true;
        return bValueSet;
      }
      set
      {
        if (m_Job != null)
          setParameterValue(m_Job, "CompleteProject", value);
      }
    }

    /// <summary>
    /// Updates the first entry with this exact, case-sensitive name or appends a new one, so
    /// repeated sets don't add duplicates unless the list already held some.
    /// </summary>
    protected void setParameterValue(BSJob job, String parameter, String strValue)
    {
      Boolean bParameterContained = false;
      foreach (ParamValuePair paramvalue in job.Parameters)
      {
        if (paramvalue.Parameter == parameter)
        {
          paramvalue.Value = strValue;
          bParameterContained = true;
          break;
        }
      }
      
      if (bParameterContained == false)
      {
        ParamValuePair paramvalue = new ParamValuePair();
        paramvalue.Parameter = parameter;
        paramvalue.Value = strValue;
        job.Parameters.Add(paramvalue);
      }
    }

    /// <summary>
    /// Linear search returning the first entry with this exact name. On a miss the out value is
    /// empty and the result false; a stored null Value comes back as null with true.
    /// </summary>
    protected bool getParameterValue(BSJob job, String parameter, out String strValue)
    {
      foreach (ParamValuePair paramvalue in job.Parameters)
      {
        if (paramvalue.Parameter == parameter)
        {
          strValue = paramvalue.Value;
          return true;
        }
      }
      strValue = "";
      return false;
    }

    /// <summary>
    /// Stored via bool.ToString as "True" or "False", which bool.TryParse reads back.
    /// </summary>
    protected void setParameterValue(BSJob job, String parameter, Boolean bValue)
    {
      setParameterValue(job, parameter, bValue.ToString());
    }

    /// <summary>
    /// The typed readers share one rule: true only when the entry exists and parses, otherwise the
    /// out value gets a default (false, 0 or the UTC-converted MinValue) and the result is false.
    /// </summary>
    protected bool getParameterValue(BSJob job, String parameter, out Boolean bValue)
    {
      String strValue;
      if (getParameterValue(job, parameter, out strValue))
      {
        if (bool.TryParse(strValue, out bValue))
          return true;
      }
      bValue = false;
      return false;
    }

    protected void setParameterValue(BSJob job, String parameter, long lValue)
    {
      setParameterValue(job, parameter, lValue.ToString());
    }

    protected bool getParameterValue(BSJob job, String parameter, out long lValue)
    {
      String strValue;
      if (getParameterValue(job, parameter, out strValue))
      {
        if (long.TryParse(strValue, out lValue))
          return true;
      }
      lValue = 0;
      return false;
    }

    protected void setParameterValue(BSJob job, String parameter, int nValue)
    {
      setParameterValue(job, parameter, nValue.ToString());
    }

    protected bool getParameterValue(BSJob job, String parameter, out int nValue)
    {
      String strValue;
      if (getParameterValue(job, parameter, out strValue))
      {
        if (int.TryParse(strValue, out nValue))
          return true;
      }
      nValue = 0;
      return false;
    }

    /// <summary>
    /// Written with DateTime.ToString and read back with DateTime.TryParse, both using the current
    /// culture, so the text round-trips only under the same culture, and fractions of a second and
    /// the Kind are not kept.
    /// </summary>
    protected void setParameterValue(BSJob job, String parameter, DateTime dValue)
    {
      setParameterValue(job, parameter, dValue.ToString());
    }

    protected bool getParameterValue(BSJob job, String parameter, out DateTime dValue)
    {
      String strValue;
      if (getParameterValue(job, parameter, out strValue))
      {
        if (DateTime.TryParse(strValue, out dValue))
          return true;
      }
      dValue = DateTime.MinValue.ToUniversalTime();
      return false;
    }
  };

  /// <summary>
  /// A response is a job plus its outcome: it carries the job's ID, parameters and times along with
  /// state, message and the owner-read flag.
  /// </summary>
  [DataContract]
  public class BSResponse : BSJob
  {
    public BSResponse()
    {
      State = BSJobState.None;
      ResponseMessage = "";
      ReadByOwner = false;
    }

    /// <summary>
    /// Copies through BSJob's shallow copy, so the parameter list stays shared with resp.
    /// </summary>
    public BSResponse(BSResponse resp) : base(resp)
    {
      State = resp.State;
      ResponseMessage = resp.ResponseMessage;
      ReadByOwner = resp.ReadByOwner;
    }

    /// <summary>
    /// Built from a message alone; the implicit base constructor gives it a fresh GUID ID rather
    /// than any job's ID.
    /// </summary>
    public BSResponse(String strMsg)
    {
      State = BSJobState.None;
      ResponseMessage = strMsg;
    }

    /// <summary>
    /// Turns a job into its response: ID, parameters (shared) and times come from the job, while
    /// State, ResponseMessage and ReadByOwner keep their type defaults (None, null, false).
    /// </summary>
    public BSResponse(BSJob baseJob) : base(baseJob)
    {
    }

    [DataMember()]
    public BSJobState State { get; set; }

    [DataMember()]
    public String ResponseMessage { get; set; }

    [DataMember()]
    public Boolean ReadByOwner { get; set; }
  };

  /// <summary>
  /// Pairs a command type with the ID of the message it refers to; the ID defaults to empty.
  /// </summary>
  [DataContract]
  public class BSCommand
  {
    public BSCommand() 
    {
      CommandType = BSCommandType.None;
      CommandForMessageID = "";
    }
    
    public BSCommand(BSCommandType nCmdType)
    {
      CommandType = nCmdType;
      CommandForMessageID = "";
    }

    public BSCommand(BSCommandType nCmdType, string strCommandForMessageID)
    {
      CommandType = nCmdType;
      CommandForMessageID = strCommandForMessageID;
    }

    [DataMember()]
    public BSCommandType CommandType { get; set; }
    [DataMember()]
    public String CommandForMessageID { get; set; }
  }

  /// <summary>
  /// Command of type UpdateDateTime carrying start-after and start-before values, with flags for
  /// which of them are set. The base constructor runs first, so CommandForMessageID starts empty
  /// and CommandType is then overwritten.
  /// </summary>
  [DataContract]
  public class BSDateTimeCommand : BSCommand
  {
    public BSDateTimeCommand()
    {
      CommandType = BSCommandType.UpdateDateTime;
      StartAfterSet = false;
      StartBeforeSet = false;
    }

    /// <summary>
    /// Sets the target message ID; both Set flags keep their default false.
    /// </summary>
    public BSDateTimeCommand(string strCommandForMessageID)
    {
      CommandType = BSCommandType.UpdateDateTime;
      CommandForMessageID = strCommandForMessageID;
    }

    public DateTime StartAfter { get; set; }
    public Boolean StartAfterSet { get; set; }
    public DateTime StartBefore { get; set; }
    public Boolean StartBeforeSet { get; set; }
  }
}
