/*
 * Static state and helpers for the cloud solutions viewer. App records come from the service URL
 * in station settings, fetched over one shared HttpClient on thread-pool tasks that callers block
 * on. A per-process map ties slot names to app ids; it can be filled from or written to user
 * settings, and it feeds the address, caption and instance-count queries. Module assemblies are
 * found among loaded ones or on disk, and their first IECloudConnectBrowser type is created to
 * connect to or release a WebView2 control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl;
using Newtonsoft.Json;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;
using Quadato.ObsaDex.WebView2WebControl.Helper;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
	public class ECloudAppService
	{
		/// <summary>
		/// Settings root for per-slot values; slot 'Left' is stored at this prefix plus '.Left.Id'.
		/// </summary>
		private static string m_sSlotValues = "USER.QuariLio.CloudSolutionsViewer.SlotValues";
		private static string m_sServiceUrl = "STATION.QuariLio.CloudSolutionsViewer.ServiceUrl";
		private static string m_sAddonPath = "STATION.SYSTEM.PATH.ADDONS";
		private static readonly HttpClient m_oHttpClient = new HttpClient();
		private static ECloudAppInfo m_oAppInfo = new ECloudAppInfo();
		private static ECloudAppInfo[] m_oApps = Array.Empty<ECloudAppInfo>();
		private static bool m_bReachability = false;
		/// <summary>
		/// Every write to this map stores a new object, so values are never null, and slots are
		/// reset rather than removed.
		/// </summary>
		private static readonly Dictionary<string, ECloudSlotData> m_mapSlotData = new Dictionary<string, ECloudSlotData>();
		/// <summary>
		/// Set once the first data-portal plugin has reported its license flags; later connects
		/// skip the copy.
		/// </summary>
		private static bool _areDataPortalLicensesChecked = false;

		/// <summary>
		/// When true, the reachability check swallows any exception without logging.
		/// </summary>
		internal static bool NotLogInternetConnectionError { get; set; } = false;

		public static ECloudSlotData GetSlotData(string sSlotName)
		{
			ECloudSlotData oRet = null;
			if (!String.IsNullOrEmpty(sSlotName))
			{
				ECloudSlotData oSlotdata = null;
				if (m_mapSlotData.TryGetValue(sSlotName, out oSlotdata))
				{
					oRet = oSlotdata;
				}
			}
			return oRet;
		}

		public ECloudAppInfo AppInfo
		{
			get
			{
				return m_oAppInfo;
			}
		}

		public static ECloudAppInfo GetAppInfo(string app)
		{
			// Blocks on a thread-pool task, and the result also becomes the shared AppInfo. A
			// failed request or non-success status yields an empty record, not null.
			m_oAppInfo = Task.Run(() => AppInfoGetterInternal(app)).Result;
			return m_oAppInfo;
		}

		private static async Task<ECloudAppInfo> AppInfoGetterInternal(string app)
		{
			ECloudAppInfo oAppInfo = new ECloudAppInfo();
			Settings oSettings = new Settings();
			string sServiceUrl = oSettings.GetStringSetting(m_sServiceUrl);
			// The app is appended unescaped as a path segment: service URL 'S' and app 'A' give
			// 'S/A'.
			sServiceUrl = sServiceUrl + "/" + app;
			try
			{
				var response = await m_oHttpClient.GetAsync(sServiceUrl);
				if (response.IsSuccessStatusCode)
				{
					oAppInfo = JsonConvert.DeserializeObject<ECloudAppInfo>(await response.Content.ReadAsStringAsync());
				}
			}
			catch (HttpRequestException e)
			{
				new BaseException(e.Message, MessageLevel.eFatalError).FixMessage();
			}
			catch (TaskCanceledException t)
			{
				new BaseException(t.Message, MessageLevel.eFatalError).FixMessage();
			}
			return oAppInfo;
		}

		public static ECloudAppInfo[] Apps
		{
			get
			{
				// AppsGetterInternal returns null when the service is unreachable or answers with
				// an error. Every later read then retries the load, including a reachability
				// request of up to 15 seconds.
				if(m_oApps == null || !m_oApps.Any())
				{
					//reload the app is neccessary
					LoadApps();
				}
				return m_oApps;
			}
		}

		public static void LoadApps()
		{
			m_oApps = Task.Run(() => AppsGetterInternal()).Result;
		}
		
		private static async Task<ECloudAppInfo[]> AppsGetterInternal()
		{
			ECloudAppInfo[] oAppInfo = null;
			Settings oSettings = new Settings();
			string sServiceUrl = oSettings.GetStringSetting(m_sServiceUrl);
			// A reachable service costs two requests. Exceptions from the second request are not
			// caught here and surface from LoadApps wrapped in an AggregateException.
			if (IsWebAddressReachable(sServiceUrl))
			{
				var response = await m_oHttpClient.GetAsync(sServiceUrl);
				if (response.IsSuccessStatusCode)
				{
					oAppInfo = JsonConvert.DeserializeObject<ECloudAppInfo[]>(await response.Content.ReadAsStringAsync());
				}
			}
			return oAppInfo;
		}

		/// <summary>
		/// Searches the add-on install paths, indexed from 1, for '&lt;module&gt;u.dll' in the Bin
		/// folder beside each Cfg\install.xml; 'X\Cfg\install.xml' with module 'M' gives
		/// 'X\Bin\Mu.dll'. Returns an empty string when no file exists or the name is not plain.
		/// </summary>
		private static string GetAssemblyPath(string sModule)
		{
			string sAssemblyLocation = String.Empty;
			if (!IsPlainModuleName(sModule))
			{
				return sAssemblyLocation;
			}
			Settings oSettings = new Settings();
			int iCount = oSettings.GetCountOfValues(m_sAddonPath);
			for (int iAddOn = 1; iAddOn <= iCount; iAddOn++)
			{
				string sAddonLocation = oSettings.GetStringSetting(m_sAddonPath, iAddOn);
				//replace "Cfg/install.xml -> Bin and add assembly name
				sAddonLocation = sAddonLocation.Replace("Cfg\\install.xml", "Bin");
				sAddonLocation = sAddonLocation + "\\" + sModule + "u.dll";
				if (File.Exists(sAddonLocation))
				{
					sAssemblyLocation = sAddonLocation;
					break;
				}
			}
			return sAssemblyLocation;
		}

		/// <summary>
		/// Returns true only when an IECloudConnectBrowser type from the module's assembly was
		/// created and connected. A loaded assembly named '&lt;module&gt;' or '&lt;module&gt;u',
		/// compared case-insensitively, is reused; otherwise '&lt;module&gt;u.dll' is loaded from
		/// this assembly's folder or an add-on Bin folder. With a null browser the assembly may
		/// still load, but the result is false.
		/// </summary>
		private static bool LoadAssemblyInternal(string sModule, EplWebView2WebControl webBrowser)
		{
			bool bResult = false;
			Assembly oAssembly = null;
			if (!String.IsNullOrEmpty(sModule))
			{
				string sModuleWithoutUext = sModule;
				sModuleWithoutUext = sModuleWithoutUext.ToLower();
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!assembly.IsDynamic)
					{
						string sCompareLocation = assembly.Location;
						sCompareLocation = sCompareLocation.ToLower();
						string sCompareName = Path.GetFileNameWithoutExtension(sCompareLocation);
						if (sCompareName == sModuleWithoutUext || sCompareName == sModuleWithoutUext + "u")
						{
							// The logged line number comes from the caller's stack frame and is 0
							// when no symbol information is available.
							AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), "Loading assembly path: " + sCompareLocation);
							oAssembly = assembly;
							break;
						}
					}
				}

				if (oAssembly == null && IsPlainModuleName(sModule))
				{
					string sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					string sUext = null;
					if (!String.IsNullOrEmpty(sModule))
					{
						// sUext starts null, and concatenation treats null as empty, so it becomes
						// just 'u'.
						sUext = sUext + "u";
					}
					string sAssemblyLocation = sPath + "\\" + sModule + sUext + ".dll";
					if (!File.Exists(sAssemblyLocation))
					{
						//try to find extern assemblys in the addon directories
						sAssemblyLocation = GetAssemblyPath(sModule);
					}

					AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), "Loading assembly path: " + sAssemblyLocation);
					// If neither place has the file, GetAssemblyPath returns an empty path and
					// LoadFrom throws; LoadAssembly catches that and asserts.
					oAssembly = System.Reflection.Assembly.LoadFrom(sAssemblyLocation);
				}

				if (oAssembly != null && webBrowser != null)
				{
					Type[] aTypes = oAssembly.GetTypes();
					foreach (Type oType in aTypes)
					{
						// Only the first assignable type is used, and it is created through its
						// parameterless constructor.
						if (typeof(IECloudConnectBrowser).IsAssignableFrom(oType))
						{
							Object obj = Activator.CreateInstance(oType);
							IECloudConnectBrowser oConnectBrowser = (IECloudConnectBrowser)obj;
							if (oConnectBrowser != null)
							{
								#region:[BugInvestigation-260721]
								// Without an initialized CoreWebView2 the plugin is not connected:
								// the error is logged and the method returns before its load
								// trace.
								if (webBrowser.CoreWebView2 == null)
								{
									LogInitializationFatalError(oConnectBrowser.ToString());
									return false;
								}
								#endregion
								oConnectBrowser.Connect(webBrowser);
								bResult = true;

								// License flags are copied from the first data-portal plugin only.
								var dataPortal = obj as IDataPortalCloud;
								if (dataPortal == null || _areDataPortalLicensesChecked)
								{
									break;
								}

								GetDataPortalLicensesStatus(dataPortal);

								break;
							}
						}
					}
				}
			}

			if (bResult)
			{
				AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), string.Format("Loaded assembly {0} as module: {1} ", oAssembly, sModule));
			}
			else
			{
				AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), string.Format("NOT Loaded assembly {0} as module: {1} ", oAssembly, sModule));
			}

			return bResult;
		}

		private static bool IsPlainModuleName(string sModule)
		{
			// Rejects null, empty and names with invalid file-name characters such as path
			// separators, so the name is a single file name.
			return !String.IsNullOrEmpty(sModule) && sModule.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		private static void LogInitializationFatalError(string moduleName)
		{
			new BaseException(string.Format(WebControlHelper.Resources.InitializationFatalError, moduleName), MessageLevel.eFatalError).FixMessage();
		}
        private static void GetDataPortalLicensesStatus(IDataPortalCloud dataPortal)
        {
            EplWebControlInfo.IsDataPortalLicenseAvailable = dataPortal.IsDataPortalLicenseAvailable;
            EplWebControlInfo.IsDataPortalProfLicenseAvailable = dataPortal.IsDataPortalProfLicenseAvailable;

            _areDataPortalLicensesChecked = true;
        }

		public static bool LoadAssembly(ECloudAppInfo oInfo, EplWebView2WebControl webBrowser)
		{
			string sModule = oInfo.module;
			bool bResult = false;
			try
			{
				// Any exception from locating, loading or connecting is reported through an
				// assertion and yields false.
				bResult = LoadAssemblyInternal(sModule, webBrowser);
			}
			catch (Exception e)
			{
				new EplAssert().Assert(false, e.Message);
			}
			return bResult;
		}

		private static void AddTraceToEplanMessages(string assemblyLocation, int lineNumber, string message)
		{
			new BaseException($"{assemblyLocation}:{lineNumber}: {message}", MessageLevel.eInformation).FixMessage();
		}
		/// <summary>
		/// Searches only assemblies already loaded, matching names like LoadAssemblyInternal, and
		/// never loads from disk. Release goes to a new instance of the first IECloudConnectBrowser
		/// type, not to the one that connected.
		/// </summary>
		private static bool ReleaseAssemblyInternal(string sModule, EplWebView2WebControl webBrowser)
		{
			bool bResult = false;
			if (!String.IsNullOrEmpty(sModule))
			{
				Assembly oAssembly = null;
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
					{
						continue;
					}
					string sCompareLocation = assembly.Location;
					string sCompareName = Path.GetFileNameWithoutExtension(sCompareLocation).ToLower();
					if (sCompareName == sModule.ToLower() || sCompareName == sModule.ToLower() + "u")
					{
						AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), "Releasing assembly path: " + sCompareLocation);
						oAssembly = assembly;
						break;
					}
				}
				if (oAssembly != null)
				{
					Type[] aTypes = oAssembly.GetTypes();
					foreach (Type oType in aTypes)
					{
						if (typeof(IECloudConnectBrowser).IsAssignableFrom(oType))
						{
							IECloudConnectBrowser oConnectBrowser = (IECloudConnectBrowser)Activator.CreateInstance(oType);
							if (oConnectBrowser != null)
							{
								oConnectBrowser.Release(webBrowser);
								bResult = true;
								break;
							}
						}
					}
				}
			}
			if (bResult)
			{
				AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), "Unloaded: " + sModule);
			}
			else
			{
				AddTraceToEplanMessages(Assembly.GetExecutingAssembly().Location, new System.Diagnostics.StackFrame(1, true).GetFileLineNumber(), "NOT Unloaded: " + sModule);
			}
			return bResult;
		}

		public static bool ReleaseAssemmbly(ECloudAppInfo oInfo, EplWebView2WebControl webBrowser)
		{
			string sModule = oInfo.module;
			bool bResult = ReleaseAssemblyInternal(sModule, webBrowser);
			return bResult;
		}

		/// <summary>
		/// Writes the slot's in-memory id to user settings, creating the setting first if absent;
		/// an unknown slot is ignored.
		/// </summary>
		public static void SetSettings(string sSlotName)
		{
			if (!String.IsNullOrEmpty(sSlotName))
			{
				ECloudSlotData value;
				if (m_mapSlotData.TryGetValue(sSlotName, out value))
				{
					if (value != null)
					{
						Settings oSettings = new Settings();
						string sEplanSettingsPath = m_sSlotValues + "." + sSlotName + ".Id";
						if (!oSettings.ExistSetting(sEplanSettingsPath))
						{
							oSettings.AddStringSetting(sEplanSettingsPath);
						}
						oSettings.SetStringSetting(sEplanSettingsPath, value.Id);
					}
				}
			}
		}

		/// <summary>
		/// Records the service's current id for the slot and replaces any earlier assignment;
		/// nothing is persisted until SetSettings.
		/// </summary>
		public static void SetSlotData(AppService oAppService, string sSlotName)
		{
			if (!String.IsNullOrEmpty(sSlotName))
			{
				ECloudSlotData value = new ECloudSlotData();
				value.Id = oAppService.id;
				m_mapSlotData[sSlotName] = value;
			}
		}

		public static void UndoSlotData(string sSlotName)
		{
			if (!String.IsNullOrEmpty(sSlotName))
			{
				//Check if slotname exists
				ECloudSlotData value;
				if (m_mapSlotData.TryGetValue(sSlotName, out value))
				{
					if (value != null)
					{
						// The slot keeps its entry, now with an empty id.
						m_mapSlotData[sSlotName] = new ECloudSlotData();
					}
				}
			}
		}

		/// <summary>
		/// Replaces the slot's entry with the id from settings; returns true for any non-empty slot
		/// name, whether or not the setting held a value.
		/// </summary>
		public static bool LoadSlotDataFromSettings(string sSlotName)
		{
			bool bResult = false;
			if (!String.IsNullOrEmpty(sSlotName))
			{
				ECloudSlotData value = new ECloudSlotData();
				Settings oSettings = new Settings();
				string sEplanSettingsPath = m_sSlotValues + "." + sSlotName + ".Id";
				value.Id = oSettings.GetStringSetting(sEplanSettingsPath);
				m_mapSlotData[sSlotName] = value;
				bResult = true;
			}
			return bResult;
		}

		/// <summary>
		/// Clears only the stored setting; the in-memory slot entry is left as it was.
		/// </summary>
		public static void ClearSettings(string sSlotName)
		{
			if (!String.IsNullOrEmpty(sSlotName))
			{
				Settings oSettings = new Settings();
				string sEplanSettingsPath = m_sSlotValues + "." + sSlotName + ".Id";
				if (!oSettings.ExistSetting(sEplanSettingsPath))
				{
					oSettings.AddStringSetting(sEplanSettingsPath);
				}
				oSettings.SetStringSetting(sEplanSettingsPath, String.Empty);
			}
		}

		/// <summary>
		/// Reading Apps may trigger a blocking service load. If several apps share the slot's id,
		/// the last one's url wins; the result is null when none matches.
		/// </summary>
		public static string GetAddress(string sSlotName)
		{
			string sResult = null;
			ECloudSlotData oSlotData;
			if (Apps != null)
			{
				if (!String.IsNullOrEmpty(sSlotName))
				{
					if (m_mapSlotData.TryGetValue(sSlotName, out oSlotData))
					{
						if (oSlotData != null)
						{
							foreach (ECloudAppInfo oAppInfo in Apps)
							{
								if (oAppInfo.id == oSlotData.Id)
								{
									sResult = oAppInfo.url;
								}
							}
						}
					}
				}
			}
			return sResult;
		}

		/// <summary>
		/// Same lookup as GetAddress, returning the matching app's name.
		/// </summary>
		public static string GetCaption(string sSlotName)
		{
			string sResult = null;
			ECloudSlotData oSlotData;
			if (Apps != null)
			{
				if (!String.IsNullOrEmpty(sSlotName))
				{
					if (m_mapSlotData.TryGetValue(sSlotName, out oSlotData))
					{
						if (oSlotData != null)
						{
							foreach (ECloudAppInfo oAppInfo in Apps)
							{
								if (oAppInfo.id == oSlotData.Id)
								{
									sResult = oAppInfo.name;
								}
							}
						}
					}
				}
			}
			return sResult;
		}

		/// <summary>
		/// The slot must already be in the map, or the indexer throws KeyNotFoundException. An
		/// instCount of 0, or no matching app, means unlimited. A positive count allows loading
		/// while the number of slots holding this id, this one included, is at most the count, and
		/// a negative count always refuses. Example: instCount 2 with this slot and one other
		/// holding the id gives 2 and allows; a third slot gives 3 and refuses.
		/// </summary>
		public static bool CanLoadApp(string sSlotName)
		{
			bool bResult = false;
			ECloudSlotData oSlotdata = m_mapSlotData[sSlotName];
			int nInstCountThreshold = 0;
			if (Apps != null)
			{
				foreach (ECloudAppInfo oAppInfo in Apps)
				{
					if (oAppInfo.id == oSlotdata.Id)
					{
						nInstCountThreshold = oAppInfo.instCount;
					}
				}
			}

			int iCountAppLoaded = GetAppLoadCountById(oSlotdata.Id);
			if (nInstCountThreshold == 0)
			{
				bResult = true;
			}
			else if (nInstCountThreshold > 0)
			{
				if (iCountAppLoaded <= nInstCountThreshold)
				{
					bResult = true;
				}
			}

			return bResult;
		}

		/// <summary>
		/// Counts map entries whose id equals sAppId; slots reset by UndoSlotData hold an empty id
		/// and count toward ''.
		/// </summary>
		public static int GetAppLoadCountById(string sAppId)
		{
			int iResult = 0;
			foreach (KeyValuePair<string, ECloudSlotData> element in m_mapSlotData)
			{
				{
					if (element.Value.Id == sAppId)
					{
						iResult++;
					}
				}
			}
			return iResult;
		}

		/// <summary>
		/// Blocks on a thread-pool task; the result is also kept in m_bReachability.
		/// </summary>
		public static bool IsWebAddressReachable(string sAddress)
		{
			m_bReachability = Task.Run(() => IsWebAddressReachableInternal(sAddress)).Result;
			return m_bReachability;
		}

		private static async Task<bool> IsWebAddressReachableInternal(string sAddress)
		{
			bool bResult = false;
			// While NotLogInternetConnectionError is set, the first catch filter takes every
			// exception silently. Otherwise only HttpRequestException and TaskCanceledException
			// are logged, and others propagate.
			try
			{
				// The request is cancelled after 15 seconds, which surfaces as
				// TaskCanceledException. ResponseHeadersRead lets it complete once headers arrive,
				// without reading the body.
				using (var oCts = new CancellationTokenSource(new TimeSpan(hours: 0, minutes: 0, seconds: 15)))
				using (var task = await m_oHttpClient.GetAsync(sAddress, HttpCompletionOption.ResponseHeadersRead, oCts.Token))
				{
					if (task.IsSuccessStatusCode)
					{
						bResult = true;
					}
				}
			}
			catch (Exception) when (NotLogInternetConnectionError) { }
			catch (HttpRequestException e)
			{
				new BaseException(e.Message, MessageLevel.eFatalError).FixMessage();
			}
			catch (TaskCanceledException t)
			{
				new BaseException(t.Message, MessageLevel.eFatalError).FixMessage();
			}
			return bResult;
		}
	}
}
