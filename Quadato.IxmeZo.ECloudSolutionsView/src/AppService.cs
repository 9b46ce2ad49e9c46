/*
 * Lets COM clients open a cloud app. An open call fetches the app's record from the service,
 * copies its fields onto this object (itself an ECloudAppInfo), then raises Changed so listeners
 * read the new values.
 */
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AppService : ECloudAppInfo
	{
		public event ChangedEventHandler Changed;
		/// <summary>
		/// Blocks until the service lookup returns; a failed lookup leaves every field at its empty
		/// or zero default.
		/// </summary>
		public void openApp(string app)
		{
			ReadAppInfoData(app);
			SendEvent();
		}
		public void openAppWithParameters(string app, string appInfoAsJson)
		{
			ReadAppInfoData(app);
			// Runs after the service read, so a non-empty url in the JSON replaces the service
			// url; other JSON fields are ignored.
			ReadAlternativeInfoFromJson(appInfoAsJson);
			SendEvent();
		}

		public string GetAssemblyVersion()
		{
			return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
		}

		protected virtual void OnChanged(EventArgs e)
		{
			Changed?.Invoke(this, e);
		}

		public void SendEvent()
		{
			OnChanged(EventArgs.Empty);
		}

		private void ReadAppInfoData(string app)
		{
			ECloudAppInfo ecai = ECloudAppService.GetAppInfo(app);
			id = ecai.id;
			name = ecai.name;
			image = ecai.image;
			module = ecai.module;
			url = ecai.url;
			minBuildNr = ecai.minBuildNr;
			instCount = ecai.instCount;
		}

		private void ReadAlternativeInfoFromJson(string appInfoAsJson)
		{
			if (String.IsNullOrEmpty(appInfoAsJson))
			{
				return;
			}

			ECloudAppInfo ecai = JsonConvert.DeserializeObject<ECloudAppInfo>(appInfoAsJson);
			if (ecai == null)
			{
				return;
			}

			if (!String.IsNullOrEmpty(ecai.url))
			{
				url = ecai.url;
			}
		}
	}
}
