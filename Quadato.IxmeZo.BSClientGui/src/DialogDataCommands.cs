using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quadato.BatchServer;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Client = Quadato.BatchServer.Client;
using EventHandler = System.EventHandler;

namespace Quadato.IxmeZo.BSClientGui
{
    //################################################################################
    ///  <summary>
    ///  Class for 'Delete' job command.
    ///  </summary>
    public class DeleteJobCommand : ClientCommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Call Back to see if we can run the command. 
        /// </summary>
        /// <param name="parameter">Our passed in argument. The selected rows within DataGrid</param>
        public bool CanExecute (object parameter)
        {
            IList<DataGridCellInfo> oCells = parameter as IList<DataGridCellInfo>;
            if (oCells != null)                                                                                  // Multiple cells selected in grid.
            {
                foreach (DataGridCellInfo oCell in oCells)                                                       // Run through every cell selected.
                {
                    BSClientDialogData.BSClientDialogDataItem oItem = oCell.Item as BSClientDialogData.BSClientDialogDataItem;
                    if (oItem != null)                                                                           // The row data of a cell. Multiple selected cells could be within/ In same row.
                    {
                        if (!oItem.CanDelete) return false;                                                      // One of the rows can not add a delete.
                    }
                }
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// This command has been selected so request a delete of the jobs selected.
        /// </summary>
        /// <param name="parameter">The selected rows.</param>
        public void Execute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);

            if (oList != null)                                                                                      // List to process.
            {
                int nTrueOtherDeletes = 0;                                                                          // Count how many deletes of other users' jobs are in list.
                int nTrueRemoves = 0;                                                                               // Count how many deletes of own jobs are in list.
                foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                                  // List of selected.
                {
                    if (oItem.CanDelete)                                                                            // Can we delete this item.
                    {
                        BSJobAccess oJobAccess = new BSJobAccess(oItem.JobData);
                        if (oJobAccess.User != ClientReceiver.Instance.CurrentUser)                                 // Not our job.
                        {
                            nTrueOtherDeletes ++;
                        }
                        else
                        {
                            nTrueRemoves ++;
                        }
                    }
                }

                List<string> deletedJobIds = new List<string>();    
                bool bFirstTime = true;
                foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                                  // List of selected.
                {
                    if (oItem.CanDelete)                                                                            // Can we delete this item.
                    {
                        if (bFirstTime)                                                                             // First time through see if we are sure.
                        {
                            BSJobAccess oJobAccess = new BSJobAccess(oItem.JobData);
                            bFirstTime = false;
                            string sMsg;

                            if ((nTrueOtherDeletes + nTrueRemoves) > 1)
                            {
                                sMsg = IxmeZo.BSClientGui.Properties.Resources.ReallyDeleteJobsText;
                                if (nTrueOtherDeletes > 0)
                                {
                                    sMsg = IxmeZo.BSClientGui.Properties.Resources.ReallyDeleteJobsOtherUserText + "\n\n" + sMsg;
                                }
                            }
                            else
                            {
                                sMsg = IxmeZo.BSClientGui.Properties.Resources.ReallyDeleteJobText;
                                if (oJobAccess.User != ClientReceiver.Instance.CurrentUser)
                                {
                                    sMsg = string.Format(IxmeZo.BSClientGui.Properties.Resources.ReallyDeleteJobOtherUserText, oJobAccess.User, oJobAccess.Name) + "\n\n" + sMsg;
                                }
                            }

                            Decider oDecider = new Decider();
                            if (oDecider.Decide(EnumDecisionType.eYesNoDecision, sMsg, IxmeZo.BSClientGui.Properties.Resources.ReallyDeleteJobTitle, EnumDecisionReturn.eNO, EnumDecisionReturn.eYES) != EnumDecisionReturn.eYES)
                            {
                                return;                                                                             // Don't delete then if they did not press Yes.
                            }
                        }

                        string sJobID = oItem.JobData.ID;
                        BSCommand oCommand = new BSCommand(BSCommandType.Remove, sJobID);
                        Client.BSClient.Instance.SendCommand(oCommand);                                             // Issue a remove for this.
                        
                        // Remember the job so that it is removed from the UI afterwards.
                        deletedJobIds.Add(sJobID);
                    }
                }

                foreach (var sJobId in deletedJobIds)                                                          // Issue a remove for this job within client.
                {
                    ClientReceiver.Instance.DialogData.Remove(sJobId);
                }
            }
        }
    }

    ////################################################################################
    ///<summary>
    /// Class for 'Stop' job command.
    /// </summary>
    public class StopJobCommand : ClientCommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Call Back to see if we can run the command. 
        /// </summary>
        /// <param name="parameter">Our passed in argument. The selected rows within DataGrid</param>
        public bool CanExecute(object parameter)
        {
            IList<DataGridCellInfo> oCells = parameter as IList<DataGridCellInfo>;
            if (oCells != null)                                                                                 // Multiple cells selected in grid.
            {
                foreach (DataGridCellInfo oCell in oCells)                                                      // Run through every cell selected.
                {
                    BSClientDialogData.BSClientDialogDataItem oItem = oCell.Item as BSClientDialogData.BSClientDialogDataItem;
                    if (oItem != null)                                                                          // The row data of a cell. Multiple selected cells could be within/ In same row.
                    {
                        if (!oItem.CanStop) return false;                                                       // One of the rows can not be stopped.
                    }
                }
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Send command Stop to selected rows jobs.
        /// </summary>
        /// <param name="parameter">The selected rows.</param>
        public void Execute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);              // List from datagrid.

            if (oList != null)                                                                          // We have a list.
            {
                foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                      // List of selected.
                {
                    if (oItem.CanStop && oItem.JobData != null)                                         // Is stopping allowed for item.
                    {
                        BSCommand oCommand = new BSCommand(BSCommandType.Stop, oItem.JobData.ID);
                        Client.BSClient.Instance.SendCommand(oCommand);

                        oItem.JobData.State = BSJobState.Stopped;                                       // Hold off until server accepts the request and sends back a refresh.
                        ClientReceiver.Instance.DialogData.AddOrChange(oItem.JobData);
                    }
                }
            }
        }
    }

    ////################################################################################
    ///<summary>
    /// Class for 'Cancel' job command.
    /// </summary>
    public class CancelJobcommand : ClientCommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Call Back to see if we can run the command. 
        /// </summary>
        /// <param name="parameter">Our passed in argument. The selected rows within DataGrid</param>
        public bool CanExecute(object parameter)
        {
            IList<DataGridCellInfo> oCells = parameter as IList<DataGridCellInfo>;
            if (oCells != null)                                                                             // Multiple cells selected in grid.
            {
                foreach (DataGridCellInfo oCell in oCells)                                                  // Run through every cell selected.
                {
                    BSClientDialogData.BSClientDialogDataItem oItem = oCell.Item as BSClientDialogData.BSClientDialogDataItem;
                    if (oItem != null)                                                                      // The row data of a cell. Multiple selected cells could be within/ In same row.
                    {
                        if (!oItem.CanCancel) return false;                                                 // One of the rows can not be cancelled.
                    }
                }
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Send command Cancel to selected rows jobs.
        /// </summary>
        /// <param name="parameter">The selected rows.</param>
        public void Execute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);                 // List from datagrid.

            if (oList != null)                                                                              // We have a list.
            {
                foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                          // List of selected.
                {
                    if (oItem.CanCancel && oItem.JobData != null)                                           // Is cancel allowed for item.
                    {
                        BSCommand oCommand = new BSCommand(BSCommandType.Cancel, oItem.JobData.ID);
                        Client.BSClient.Instance.SendCommand(oCommand);

                        oItem.JobData.State = BSJobState.Canceling;                                        // Hold off until server accepts the request and sends back a refresh.
                        ClientReceiver.Instance.DialogData.AddOrChange(oItem.JobData);

                    }
                }
            }
        }
    }

    //##################################################################################
    /// <summary>
    /// Row command for 'Continue' job.
    /// </summary>
    public class ContinueJobCommand : ClientCommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Call Back to see if we can run the command. 
        /// </summary>
        /// <param name="parameter">Our passed in argument. The selected rows within DataGrid</param>
        public bool CanExecute(object parameter)
        {
            IList<DataGridCellInfo> oCells = parameter as IList<DataGridCellInfo>;
            if (oCells != null)                                                                                 // Multiple cells selected in grid.
            {
                foreach (DataGridCellInfo oCell in oCells)                                                      // Run through every cell selected.
                {
                    BSClientDialogData.BSClientDialogDataItem oItem = oCell.Item as BSClientDialogData.BSClientDialogDataItem;
                    if (oItem != null)                                                                          // The row data of a cell. Multiple selected cells could be within/ In same row.
                    {
                        if (!oItem.CanContinue) return false;                                                   // One of the rows can not be continued.
                    }
                }
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Send command Continue to selected rows jobs.
        /// </summary>
        /// <param name="parameter">The selected rows.</param>
        public void Execute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);                  // List from datagrid.

            if (oList != null)                                                                              // We have a list.
            {
                foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                          // List of selected.
                {
                    if (oItem.CanContinue && oItem.JobData != null)                                         // Is continue allowed for item.
                    {
                        BSCommand oCommand = new BSCommand(BSCommandType.Continue, oItem.JobData.ID);
                        Client.BSClient.Instance.SendCommand(oCommand);

                        oItem.JobData.State = BSJobState.Queue;                                             // Hold off until server accepts the request and sends back a refresh.
                        ClientReceiver.Instance.DialogData.AddOrChange(oItem.JobData);
                    }
                }
            }
        }
    }

    //####################################################################
    ///<summary>
    /// Class for changing few selected jobs.
    /// </summary>
    public class ChangeJobCommand : ClientCommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Call Back to see if we can run the command. 
        /// </summary>
        /// <param name="parameter">Our passed in argument. The selected rows within DataGrid</param>
        public bool CanExecute(object parameter)
        {
            IList<DataGridCellInfo> oCells = parameter as IList<DataGridCellInfo>;
            if (oCells != null)                                                                                 // Multiple cells selected in grid.
            {
                foreach (DataGridCellInfo oCell in oCells)                                                      // Run through every cell selected.
                {
                    BSClientDialogData.BSClientDialogDataItem oItem = oCell.Item as BSClientDialogData.BSClientDialogDataItem;
                    if (oItem != null)                                                                          // The row data of a cell. Multiple selected cells could be within/ In same row.
                    {
                        if (!oItem.CanChange) return false;                                                     // One of the rows can not change.
                    }
                }
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Display dialog to allow user to change the particulars of the job.
        /// </summary>
        /// <param name="parameter">The selected rows.</param>
        public void Execute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);                 // List from datagrid.

            if (oList != null)                                                                              // We have a list.
            {
                string sFirstStartAfter     = "";
                string sFirstStartBefore    = "";
                bool bDifferentStartAfter   = false;
                bool bDifferentStartBefore  = false;

                bool bStartAfterSelected    = false;                                                        // Has at least one job with start after selected.
                bool bStartBeforeSelected   = false;
                bool bStartAfterNotSelected = false;                                                        // Has at least one job with start after not selected.
                bool bStartBeforeNotSelected= false;

                foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                          // First time through get dates of first item.
                {
                    if (oItem.CanChange && oItem.JobData != null)                                           // We can change the values for this item.
                    {
                        DateTime dLocalDateTime;

                        if (oItem.JobData.StartBeforeSet)
                        {
                            if (!bStartBeforeSelected)
                            {
                                dLocalDateTime = oItem.JobData.StartBefore;
                                dLocalDateTime = dLocalDateTime.ToLocalTime();
                                sFirstStartBefore = dLocalDateTime.ToString();
                            }
                            else
                            {
                                dLocalDateTime = oItem.JobData.StartBefore;
                                dLocalDateTime = dLocalDateTime.ToLocalTime();
                                if (dLocalDateTime.ToString() != sFirstStartBefore)
                                {
                                    bDifferentStartBefore = true;
                                }
                            }
                            bStartBeforeSelected = true;
                        }
                        else
                        {
                            bStartBeforeNotSelected = true;
                        }


                        if (oItem.JobData.StartAfterSet)
                        {
                            if (!bStartAfterSelected)
                            {
                                dLocalDateTime = oItem.JobData.StartAfter;
                                dLocalDateTime = dLocalDateTime.ToLocalTime();
                                sFirstStartAfter = dLocalDateTime.ToString();
                            }
                            else
                            {
                                dLocalDateTime = oItem.JobData.StartAfter;
                                dLocalDateTime = dLocalDateTime.ToLocalTime();
                                if (dLocalDateTime.ToString() != sFirstStartAfter)
                                {
                                    bDifferentStartAfter = true;
                                }
                            }
                            bStartAfterSelected = true;
                        }
                        else
                        {
                            bStartAfterNotSelected = true;
                        }
                    }
                }

                ActionCallingContext oActionCallingContext = new ActionCallingContext();  //calling context to the show the Modal dialog.
                oActionCallingContext.AddParameter("StartBeforeSet", "0");   // assume 0= not set
                oActionCallingContext.AddParameter("StartAfterSet",  "0");

                if (bDifferentStartAfter)
                {                    
                    oActionCallingContext.AddParameter("StartAfterMixed", "true");
                    oActionCallingContext.AddParameter("StartAfterSet",   "1");   // changed to mixed         
                }
                else
                {
                    if (bStartAfterSelected)
                    {
                        oActionCallingContext.AddParameter("StartAfter",    sFirstStartAfter);
                        oActionCallingContext.AddParameter("StartAfterSet", "1");
                    }
                }

                if (bDifferentStartBefore)
                {                    
                    oActionCallingContext.AddParameter("StartBeforeMixed", "true");
                    oActionCallingContext.AddParameter("StartBeforeSet", "1");   // changed to mixed  
                }
                else
                {
                    if (bStartBeforeSelected)
                    {
                        oActionCallingContext.AddParameter("StartBefore",    sFirstStartBefore);
                        oActionCallingContext.AddParameter("StartBeforeSet", "1");
                    }
                }

                if (bStartBeforeSelected && bStartBeforeNotSelected)
                {                    
                    oActionCallingContext.AddParameter("StartBeforeSet", "2");   // set to some selected not
                }

                if (bStartAfterSelected && bStartAfterNotSelected)
                {                    
                    oActionCallingContext.AddParameter("StartAfterSet", "2");   // set to some selected not
                }

                
                oActionCallingContext.AddParameter("ProjectOpenModeEnabled", "false");     // Disable the project open button.
                
                var oCmd = new CommandLineInterpreter();
                oCmd.Execute ( "BSClientJobDetails", oActionCallingContext);                                       // Call the dialog to display

                string sDialogModalResult = "0";
                oActionCallingContext.GetParameter ( "DialogModalResult", ref sDialogModalResult );                 // Main dialog OK OR cancel, DialogModalResult == 1 if OK.

                if (sDialogModalResult == "1")
                {
                    DateTime dStartAfter = DateTime.MinValue;
                    string sValue = "";
                    oActionCallingContext.GetParameter("StartAfterSet", ref sValue);
                    int nStartAfterSet = 0;
                    if (int.TryParse(sValue, out nStartAfterSet))
                    {
                        if (nStartAfterSet == 1)
                        {
                            oActionCallingContext.GetParameter("StartAfter", ref sValue);
                            if (DateTime.TryParse(sValue, out DateTime dLocalStartAfter))
                            {
                                dStartAfter = dLocalStartAfter;                                        
                            }
                        }
                    }

                    DateTime dStartBefore = DateTime.MinValue;
                    sValue = "";
                    oActionCallingContext.GetParameter("StartBeforeSet", ref sValue);
                    int nStartBeforeSet = 0;
                    if (int.TryParse(sValue, out nStartBeforeSet))
                    {
                        if (nStartBeforeSet == 1)
                        {
                            oActionCallingContext.GetParameter("StartBefore", ref sValue);
                            if (DateTime.TryParse(sValue, out DateTime dLocalStartBefore))
                            {
                                dStartBefore = dLocalStartBefore;
                            }
                        }
                    }

                    foreach (BSClientDialogData.BSClientDialogDataItem oItem in oList)                          // Change all selected jobs.
                    {
                        if (oItem.CanChange && oItem.JobData != null)                                           // We can change the values for this item.
                        {
                            bool bDirty = false;
                            BSDateTimeCommand oCommand = new BSDateTimeCommand(oItem.JobData.ID);

                            if (nStartBeforeSet < 2 && nStartBeforeSet >= 0)
                            {
                                if (nStartBeforeSet == 1)
                                {
                                    oItem.StartBefore = dStartBefore;       // Update ui with our update.
                                    oCommand.StartBefore = dStartBefore.ToUniversalTime();    // Send change in UTC to server. Server only works in UTC.
                                    oCommand.StartBeforeSet = true;
                                }
                                else
                                {
                                    oItem.StartBefore = DateTime.MinValue;
                                    oCommand.StartBeforeSet = false;
                                }
                                bDirty = true;
                            }

                            if (nStartAfterSet < 2 && nStartAfterSet >= 0)
                            {
                                if (nStartAfterSet == 1)
                                {
                                    oItem.StartAfter = dStartAfter;         // Update ui with our update.
                                    oCommand.StartAfter = dStartAfter.ToUniversalTime();  // Send change in UTC to server.
                                    oCommand.StartAfterSet = true;
                                }
                                else
                                {
                                    oItem.StartAfter = DateTime.MinValue;
                                    oCommand.StartAfterSet = false;
                                }
                                bDirty = true;
                            }
                            if (bDirty)
                            {
                                Client.BSClient.Instance.SendCommand(oCommand);
                            }
                        }
                    }
                }
            }
        }
    }

    //#######################################################################
    /// <summary>
    /// Show the button and if we can send command are enabled. If visible allow the pausing of the server.
    /// </summary>
    public class PauseQuadatoServerCommand : ClientCommand, System.Windows.Input.ICommand
    {
        public Visibility MenuVisibility
        {
            get
            {
                if (ClientReceiver.Instance.CurrentUserIsAdmin) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public bool CanExecute(object parameter)
        {
            return Client.BSClient.Instance.CanSendCommand() && !ClientReceiver.Instance.ServerPaused;        // Can use menu when status allows.
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// When button pressed ask the server to pause.
        /// </summary>
        public void Execute(object parameter)
        {
            BSCommand oCommand = new BSCommand(BSCommandType.Pause, "");        // Cause server to pause and complete what it is working on now.
            Client.BSClient.Instance.SendCommand(oCommand);
            ClientReceiver.Instance.ServerPaused = true;                        // Set our flag to update the buttons.
        }
    }

    //#######################################################################
    /// <summary>
    /// When selected set Pause command to false.
    /// </summary>
    public class ContinueQuadatoServerCommand : ClientCommand, System.Windows.Input.ICommand
    {
        public Visibility MenuVisibility
        {
            get
            {
                if (ClientReceiver.Instance.CurrentUserIsAdmin) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public bool CanExecute(object parameter)
        {
            return Client.BSClient.Instance.CanSendCommand() && ClientReceiver.Instance.ServerPaused;                    // Can use the menu
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// When button pressed ask the paused server to continue.
        /// </summary>
        public void Execute(object parameter)
        {
            BSCommand oCommand = new BSCommand(BSCommandType.Resume, "");            // Cause server to continue working.
            Client.BSClient.Instance.SendCommand(oCommand);
            ClientReceiver.Instance.ServerPaused = false;                         // Set our flag to update the buttons.
        }
    }

    //###########################################################
    /// <summary>
    /// Class for opening project on selected row.
    /// </summary>
    public class OpenProjectCommand : ClientCommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Call Back to see if we can run the command. 
        /// </summary>
        /// <param name="parameter">Our passed in argument. The selected rows within DataGrid</param>
        /// <returns>True if we can run this command. False if can not.</returns>
        public bool CanExecute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);              // List from datagrid.

            if (oList != null && oList.Count == 1)                                                      // We have a list and only want one row selected.
            {
                BSClientDialogData.BSClientDialogDataItem oItem = oList[0];
                if (oItem != null && oItem.JobData != null)
                {
                    // Only enable command if job is in a state that the gui thinks is more or less finished.
                    if (oItem.JobData.State == BSJobState.Stopped || oItem.JobData.State == BSJobState.FinishedWithErrors ||
                        oItem.JobData.State == BSJobState.FinishedButError || oItem.JobData.State == BSJobState.Canceled)
                    {                       
                        return true;                                                        // All right to enable.
                    }
                }
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// When selected open the project name entered for the selected row job.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            List<BSClientDialogData.BSClientDialogDataItem> oList = GetSelList(parameter);              // List from datagrid.

            if (oList != null && oList.Count == 1)                                                      // We have a list and only want one row selected.
            {
                BSClientDialogData.BSClientDialogDataItem oItem = oList[0];

                if (oItem.JobData != null)
                {
                    BSJobAccess oAccess = new BSJobAccess(oItem.JobData);

                    if (oAccess.ProjectName != null)
                    {
                        // Only allow open project if state hopefully shows that it is finished.
                        if (oItem.JobData.State == BSJobState.Stopped || oItem.JobData.State == BSJobState.FinishedWithErrors ||
                            oItem.JobData.State == BSJobState.FinishedButError || oItem.JobData.State == BSJobState.Canceled)
                        {
                            try
                            {
                                ProjectManager PrMngr = new ProjectManager();
                                PrMngr.LockProjectByDefault = false;                                    // Perhaps open the project readonly.
                                if (PrMngr.ExistsProject(oAccess.ProjectName))                          // Does this project still exist.
                                {
                                    PrMngr.OpenProject(oAccess.ProjectName);                            // Open this project.
                                }
                                else
                                {
                                    BaseException oExcep = new BaseException(string.Format(IxmeZo.BSClientGui.Properties.Resources.ProjectDoesNotExist, oAccess.ProjectName), MessageLevel.Error);
                                    oExcep.FixMessage();
                                }
                            }
                            catch (BaseException eExcep)
                            {
                                eExcep.FixMessage();
                            }
                            catch (Exception eEx)
                            {
                                BaseException oExcep = new BaseException(eEx.Message, MessageLevel.Error);
                                oExcep.FixMessage();
                            }
                        }
                    }
                }
            }
        }
    }

    //##################################################################################
    /// <summary>
    /// Action class to allow dialog to change all jobs menu.
    /// </summary>
    public class CanChangeAllJobsAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
            
        }


        // Register as action id "CanChangeAllJobsAction".
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "CanChangeAllJobsAction";
            Ordinal = 20;
            return (true);
        }
    }
}
