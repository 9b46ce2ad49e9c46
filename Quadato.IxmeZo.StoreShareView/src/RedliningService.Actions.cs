/*
 * Shows redlining annotations on project pages and handles actions sent as JSON. A redlining
 * arrives as JSON with annotationId, pageName and graphic; the graphic is converted into
 * placements using the page scale, and the page is opened with them, while an empty string instead
 * clears the additional placements. Project names are resolved through a new ProjectManager on
 * each call, and calls into XClSRedliningWrapper that change pages or write files are serialized
 * on lockObject.
 */
using Quadato.DorvaLix.DataModel;
using Eplan.Redlining;
using System;
using System.Collections.Generic;
using Quadato.DorvaLix.Base;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.StoreShareView
{
	partial class RedliningService
	{
		public void OpenPageWithRedliningObject(string redlining, string projectName)
		{
			Project project = GetProject(projectName);
			// An unknown project name makes the call do nothing.
			if (project != null)
				OpenPageWithRedliningObject(redlining, project);
		}

		public void OpenPageWithRedliningObject(string jsonRedlining, Project project)
		{
			if (string.IsNullOrEmpty(jsonRedlining))
			{
				Eplan.Redlining.XClSRedliningWrapper.ClearAdditionalPlacements(project.DatabaseIdentifier);
				return;
			}

			try
			{
				dynamic redlining = JsonConvert.DeserializeObject(jsonRedlining);
				string id = (string)redlining.annotationId;
				string pageName = (string)redlining.pageName;
				// A graphic and a non-empty page name are both required; without either, nothing
				// is drawn and nothing is cleared.
				if (redlining.graphic != null && !string.IsNullOrEmpty(pageName))
				{
					double scalePage = Eplan.Redlining.XClSRedliningWrapper.GetPageScale(project.DatabaseIdentifier, pageName);
					bool scaleConsidered = Eplan.Redlining.XClSRedliningWrapper.IsScaleConsidered(project.DatabaseIdentifier);
					var placements = ConvertRedliningData(redlining.graphic, project, scalePage, scaleConsidered);
					// The page is opened only when the conversion yields at least one placement.
					if (placements.Count > 0)
						OpenPage(typeof(Eplan.Redlining.XClSRedliningWrapper), project.DatabaseIdentifier, pageName, id, placements);
				}
			}
			catch (Exception e)
			{
				// Any parse or conversion failure is passed to EplAssert with its message instead
				// of propagating to the caller.
				new EplAssert().Assert(false, e.Message);
			}
		}

		public void ShowRedlinings(bool show, string projectName)
		{
			Project project = GetProject(projectName);
			if (project != null)
				Eplan.Redlining.XClSRedliningWrapper.ShowPlacements(show, project.DatabaseIdentifier);
		}

		public object Execute(string action, string json)
		{
			dynamic param = JsonConvert.DeserializeObject(json);

			// The project is looked up before the action is checked, so every action, including
			// unknown ones, performs the lookup.
			Project project = GetProject((string)(param.projectName));

			if (action == "IsProjectOpen")
				return new { Status = "OK", Open = project != null };
			if (action == "CreateMediaFile")
			{
				var fileName = (string)param.fileName;
				var data = (string)param.data;
				var pageName = (string)param.pageName;
				if (project == null || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(data))
					return new { Status = "BadRequest" };
				lock (lockObject)
				{
					// The page is redrawn only when a new file was written; if the file already
					// existed, the result is still OK but no redraw happens.
					if (CreateMediaFile(fileName, data, project))
					{
						if (!string.IsNullOrEmpty(pageName))
							Eplan.Redlining.XClSRedliningWrapper.RedrawPage(project.DatabaseIdentifier, pageName);
					}
				}
				return new { Status = "OK" };
			}
			// An unrecognised action returns null rather than a status object.
			return null;
		}

		Project GetProject(string projectName)
		{
			return new ProjectManager().GetProject(projectName);
		}

		void OpenPage(Type wrapper, uint databaseId, string pageName, string id, List<Placement> placements)
		{
			lock (lockObject)
			{
				// This looks up a public method named OpenPage on the given type and invokes it
				// with no target, so that method must be static and accept the database id, page
				// name, id and placements in this order.
				wrapper.GetMethod(nameof(OpenPage)).Invoke(null, new object[] { databaseId, pageName, id, placements });
			}
		}

		void SetPlacements(uint databaseId, string pageName, List<Placement> placements)
		{
			lock (lockObject)
			{
				Eplan.Redlining.XClSRedliningWrapper.SetPlacements(databaseId, pageName, placements);
			}
		}

		void SetPlacementsForHiddenRedlining(uint databaseId, string id, string pageName, List<Placement> placements)
		{
			lock (lockObject)
			{
				Eplan.Redlining.XClSRedliningWrapper.SetPlacementsForHiddenRedlining(databaseId, id, pageName, placements);
			}
		}
	}
}
