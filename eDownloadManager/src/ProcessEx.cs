/*
 * Finds a process's parent and children through WMI queries on Win32_Process and keeps a
 * current/parent pair in step. Every constructor picks a current process and then looks up its
 * parent at once. The Parent setter goes the other way and makes the parent's first child the new
 * current process. A failed lookup by name, or a parent with no children, is recorded as a
 * time-stamped LastError message instead of an exception.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web;
using System.Runtime.Remoting.Contexts;

namespace eDownloadManager
{
    /// <summary>
    /// Provide extended support for the Process class.
    /// </summary>
    class ProcessEx : Process
    {
        private Process m_currentProcess;
        private Process m_parentProcess;
        /// <summary>
        /// Empty until a name lookup or a Parent assignment falls back; nothing clears it
        /// afterwards.
        /// </summary>
        private string m_lastError = string.Empty;

        /// <summary>
        /// Initialize by using the current process context.
        /// </summary>
        public ProcessEx()
        {
            m_currentProcess = Process.GetCurrentProcess();
            GetParentProcess();
        }

        /// <summary>
        /// Initialize by using an existing process.
        /// </summary>
        /// <param name="process"></param>
        public ProcessEx(Process process)
        {
            m_currentProcess = process;
            GetParentProcess();
        }

        /// <summary>
        /// Initialize by using the specified process-id.
        /// </summary>
        /// <param name="processId"></param>
        public ProcessEx(int processId)
        {
            m_currentProcess = Process.GetProcessById(processId);
            GetParentProcess();
        }

        /// <summary>
        /// Initialize by using the specified process name.
        /// </summary>
        /// <param name="processName"></param>
        public ProcessEx(string processName)
        {
            // When several processes share the name, the first one in the returned array is taken.
            Process[] processes = Process.GetProcessesByName(processName);
            if (processes.Length > 0)
            {
                m_currentProcess = processes[0];
            }
            else
            {
                m_currentProcess = Process.GetCurrentProcess();
                m_lastError = string.Format("{0}: {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "No process found! Fallback to current process.");
            }
            GetParentProcess();
        }

        /// <summary>
        /// Get the current process context.
        /// </summary>
        public Process Current
        {
            get { return m_currentProcess; }
            set
            {
                m_currentProcess = value;
                GetParentProcess();
            }
        }

        /// <summary>
        /// Get the parent process context.
        /// </summary>
        public Process Parent
        {
            get { return m_parentProcess; }
            set
            {
                m_parentProcess = value;
                // get the child processes from the parent
                List<Process> childpras = GetChildProcesses((uint)m_parentProcess.Id);
                if (childpras.Count > 0)
                {
                    m_currentProcess = childpras[0];
                }
                else
                {
                    // Without children the given process itself becomes current and its own parent
                    // is looked up, so m_parentProcess ends up one level above value.
                    m_currentProcess = value;
                    GetParentProcess();
                    m_lastError = string.Format("{0}: {1} {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "No process found! Fallback to process Id:", m_currentProcess.Id);
                }
            }
        }

        /// <summary>
        /// Queried again on every read, so the list holds the child processes running at that
        /// moment.
        /// </summary>
        public List<Process> Childs
        {
            get
            {
                return GetChildProcesses((uint)m_currentProcess.Id);
            }
        }

        /// <summary>
        /// Get the last error message. 
        /// </summary>
        public string LastError
        {
            get { return m_lastError; }
        }

        /// <summary>
        /// Get the parent process for the current process.
        /// </summary>
        private void GetParentProcess()
        {
            string strQuery = string.Format("SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {0}", m_currentProcess.Id);
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", strQuery))
            using (ManagementObjectCollection results = searcher.Get())
            using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = results.GetEnumerator())
            {
                enumerator.MoveNext();
                // Only the first row's ParentProcessId is read. WMI returns it as a boxed uint, so it
                // must be unboxed to uint before the cast to int.
                uint parentProcessId = (uint)enumerator.Current["ParentProcessId"];
                try
                {
                    m_parentProcess = Process.GetProcessById((int)parentProcessId);
                }
                catch (ArgumentException)
                {
                    // The parent is no longer running.
                    m_parentProcess = null;
                }
            }
        }

        private static List<Process> GetChildProcesses(uint parentProcessId)
        {
            // Create return list
            List<Process> childs = new List<Process>();

            // Create query to find child processes
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_Process WHERE ParentProcessId=" + parentProcessId.ToString()))
            // Look for child processes in return collection
            using (ManagementObjectCollection x = mos.Get())
            {
                if (x.Count > 0)
                {
                    foreach (ManagementObject item in x)
                    {
                        using (item)
                        {
                            uint childId = (uint)item["ProcessId"];
                            // Each child id becomes a Process object; a child that exits between the query
                            // and this call is skipped.
                            try
                            {
                                childs.Add(Process.GetProcessById((int)childId));
                            }
                            catch (ArgumentException)
                            {
                            }
                        }
                    }
                }
            }
            return childs;
        }
    }
}
