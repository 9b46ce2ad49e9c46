using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.DataModel;
using Quadato.IxmeZo.EManage.Models;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Utilities
{
    public class ProjectEventHandler
    {
        EManageJsConnector connector;
        EventHandler openProjectEventHandler;
        EventHandler preCloseProjectEventHandler;

        public ProjectEventHandler(EManageJsConnector connector)
        {
            this.connector = connector;

            // OnPostOpenProject Event Handler for opening project
            openProjectEventHandler = new EventHandler("Eplan.EplApi.OnPostOpenProject");
            openProjectEventHandler.EplanEvent += new EventHandlerFunction(OnPostOpenProject);

            // OnPreCloseProject Event Handler for closing project
            preCloseProjectEventHandler = new EventHandler("Eplan.EplApi.OnUserPreCloseProject");
            preCloseProjectEventHandler.EplanEvent += new EventHandlerFunction(OnPreCloseProject);
        }

        // OnPostOpenProject is triggered when a project is opened.
        // Then the event is forwarded to the e.cloud component by sending a message to the browser.
        void OnPostOpenProject(IEventParameter iEventParameter)
        {
            EventParameterString eventProjectNameParameter = new EventParameterString(iEventParameter);
            this.NotifyEmanage(eventProjectNameParameter.String, "OnPostOpenProject");
        }

        // OnPreCloseProject is triggered when a project is closed.
        // Then the event is forwarded to the e.cloud component by sending a message to the browser.
        void OnPreCloseProject(IEventParameter iEventParameter)
        {
            EventParameterString eventProjectNameParameter = new EventParameterString(iEventParameter);
            this.NotifyEmanage(eventProjectNameParameter.String, "OnPreCloseProject");
        }

        private void NotifyEmanage(string projectName, string eventName)
        {
            ProjectManager projectManager = new ProjectManager();
            Project project = projectManager.GetProject(projectName);
            if (project != null)
            {
                string serializedProject = JsonConvert.SerializeObject(new ProjectInformation(project));
                string command = "var event = document.createEvent(\"CustomEvent\");";
                command += "event.initCustomEvent(\"" + eventName + "\", true, true, " + serializedProject + ");";
                command += "document.dispatchEvent(event);";
                this.connector.ExecuteJavaScript(command);
            }
        }
    }
}
