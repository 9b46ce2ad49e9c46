/*
 * Attaches upload features to a web view control. Connect registers the browser with
 * SingleProjectUploader, creates one shared ProjectEventListener on first use, and exposes an
 * UploadService to the page's script as the host object "uploadservice". Release only unregisters
 * the browser from the uploader.
 */
using System.IO.Compression;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.IxmeZo.CloudSolutionsWrapper.DTO.Responses;
using Quadato.IxmeZo.StoreShareView.Infrastructure.View.StoreBrowserInterop.DTO.Responses;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using Quadato.IxmeZo.StoreShareView.Upload;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Media3D;
using Quadato.IxmeZo.ECloudSolutionsViewU;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.DorvaLix.DataModel.GraphicsEditing;
using System.Security.Cryptography;
using Quadato.IxmeZo.StoreShareView.Infrastructure.View.EplanAddInWebControl;
using Quadato.DorvaLix.DataModel.Enums;
using Quadato.DorvaLix.DataModel.Common;

namespace Quadato.IxmeZo.StoreShareView
{
	public class ViewConnector : IECloudConnectBrowser
	{
		/// <summary>
		/// Static, so one listener serves every ViewConnector and every connected browser, and it
		/// is created lazily on the first successful Connect.
		/// </summary>
		private static ProjectEventListener projectEventListener;

		public void Connect(EplWebView2WebControl webBrowser)
		{
			// Until CoreWebView2 exists there is nothing to attach a host object to, so Connect
			// returns without registering the browser or creating the listener.
			if (((WebView2)webBrowser)?.CoreWebView2 == null)
			{
				return;
			}
			SingleProjectUploader.SetWebBrowser(webBrowser);
			if (projectEventListener == null)
			{
				projectEventListener = new ProjectEventListener();
			}
			((WebView2)webBrowser).CoreWebView2.AddHostObjectToScript(
				"uploadservice",
				new UploadService(webBrowser)
			);
		}

		public void Release(EplWebView2WebControl webBrowser)
		{
			SingleProjectUploader.ReleaseWebBrowser(webBrowser);
		}

	}
}
