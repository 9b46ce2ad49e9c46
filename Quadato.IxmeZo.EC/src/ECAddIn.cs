/*
 * Controls the add-in's lifecycle in the host application. OnRegister loads it at start only when
 * the extension's install path is known. OnInit adds a default setting and tries InitCogineer;
 * when that fails, it subscribes to the add-on-registered event to retry. InitCogineer registers
 * the shared services, calls the extension's Initialize by reflection and checks the license, and
 * only then starts the project change watcher. OnInitGui registers the two dockable dialogs and
 * the trial-conversion event, while OnExit and Dispose release the handlers.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.Generator;
using Quadato.EC.Contracts.KeyValue;
using Quadato.EC.Contracts.Macro;
using Quadato.EC.Contracts.UI;
using Quadato.ECBridge;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.System;
using Quadato.ObsaDex.WPF;
using Quadato.IxmeZo.EC.Generator;
using Quadato.IxmeZo.EC.UI;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.EC
{
    internal partial class ECAddIn : IQuariLio, IDisposable
    {
        /// <summary>
        /// Set only after a fully successful init, so InitCogineer does its work once and later
        /// calls return true at once.
        /// </summary>
        private bool _bCogineerInitialized;

        private EventHandler AddOnLoadedEventHandler { get; set; }

        private EventHandler _eventHandlerTrialConverter;

        const string StrActionDesigner = "XEcToggleCogineerDesignerAction";
        const string StrActionBuilder = "XEcToggleCogineerPrjBuilderAction";

        private ProjectChangeEventHandler ProjectChangeHandler { get; set; }

        public virtual bool OnRegister(ref bool loadOnStart)
        {
            // An empty path means the extension wasn't found, so the add-in isn't loaded on start.
            loadOnStart = !string.IsNullOrEmpty(Utility.GetAddonPath(Utility.AddonType.Cogineer));
            return true;
        }

        public bool OnUnregister()
        {
           return true;
        }

        public bool OnInit()
        {
            Settings oSettings = new Settings();
            // Adds the auto-export setting with the default value true.
            oSettings.AddBoolSetting("USER.Quadato@IxmeZo@EC.AutoExportMacros", new[] { true }, ISettings.CreationFlag.Insert);
            if (!InitCogineer())
            {
                // Retry path: each add-on registration event calls InitCogineer again until it
                // succeeds.
                AddOnLoadedEventHandler = new EventHandler();
                AddOnLoadedEventHandler.SetEvent("onAddOnRegistered.String.App");
                AddOnLoadedEventHandler.QuadatoNameEvent += OnAddOnRegistered;
            }
            return true;
        }

        public bool OnInitGui()
        {
            DialogBarFactory oWebDesignerDialog =
                new DialogBarFactory("ECWebDesigner", typeof(WebViewDesigner), 
                    DialogDockingOptions.DefaultDockingOptions, 0);

            DialogBarFactory oWebViewBarDialog =
                new DialogBarFactory("ECWebViewBar", typeof(WebView), 
                    DialogDockingOptions.DefaultDockingOptions, 0);
            _eventHandlerTrialConverter = new EventHandler();
            // Subscribes to the project-copied event of trial conversion, which OnConvertToTrial
            // handles.
            _eventHandlerTrialConverter.SetEvent("TrialConvert.onPrjCopied");
            _eventHandlerTrialConverter.QuadatoNameEvent += OnConvertToTrial;
            // Turns on the ribbon menu once the GUI is set up.
            XecRibbonEnabler.EnableMenu = true;
            return true;

        }
        public void Dispose()
        {
            if (AddOnLoadedEventHandler != null)
            {
                AddOnLoadedEventHandler.Dispose();
                AddOnLoadedEventHandler = null;
            }
            if (_eventHandlerTrialConverter != null)
            {
                _eventHandlerTrialConverter.Dispose();
                _eventHandlerTrialConverter = null;
            }
            GC.SuppressFinalize(this);
        }

        private static void OnConvertToTrial(IEventParameter iEventParameter, string strNameOfEvent)
        {
            EventParameterString ep = new EventParameterString(iEventParameter);
            // The event carries a project path. For ...\Demo.elk, the directory ...\Demo.edb\EC is
            // passed to the external ConvertEcDirectory action.
            var directory = Path.Combine(Path.ChangeExtension(ep.String, "edb"), "EC");
            const string stringValue = "ConvertEcDirectory";
            string sResult;
            if (Utility.CallExternalCogineerAction(stringValue, directory, out sResult) == false)
            {
                return;
            }
            // Nothing is traced when the call fails or returns no text.
            if (string.IsNullOrEmpty(sResult))
                return;
            new EplTrace().Trace(Assembly.GetAssembly(typeof(ECAddIn)), sResult);
        }

        private void OnAddOnRegistered(IEventParameter iEventParameter, string strNameOfEvent)
        {
            if (InitCogineer())
            {
                AddOnLoadedEventHandler = null;
            }
        }

        private static void InitRepository()
        {
            // Registration is guarded by one check: an existing IBrowserService is taken to mean
            // that all services are already registered.
            if (InstanceRegistry.GetImplementationOrNull<IBrowserService>() != null) return;
            // The dispatching helpers and the RPC provider receive the dispatcher of the thread
            // that runs this init.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            InstanceRegistry.SetImplementation(typeof(IBrowserService), new BrowserService());
            InstanceRegistry.SetImplementation(typeof(IEntityRepository), new XEcTEntityRepository());
            InstanceRegistry.SetImplementation(typeof(IMacroDataProvider),
                new DispatchingHelper.MacroDataProvider(dispatcher));
            InstanceRegistry.SetImplementation(typeof(IGeneratorProvider), new GeneratorProvider());
            InstanceRegistry.SetImplementation(typeof(IProjectService), new DispatchingHelper.ProjectService(dispatcher));
            InstanceRegistry.SetImplementation(typeof(ILicenseManager), new DispatchingHelper.LicenseManager(dispatcher));
            InstanceRegistry.SetImplementation(typeof(IConfigurationRepository), new DispatchingHelper.ConfigurationRepository(dispatcher));
            InstanceRegistry.SetImplementation(typeof(IRpcProvider), new RpcProvider(dispatcher));
        }

        private bool InitCogineer()
        {
            if (_bCogineerInitialized) return true;
            var assembly = Utility.LoadCogineerAssembly("Quadato.EC.Web.dll");
            if (assembly == null)
                return false;
            InitRepository();
            // The language and version are joined with a newline into the single string that
            // Initialize receives.
            var info = $"Language:{new Languages().GuiLanguage.GetString()}\nP8Version: {new EplApplication().Version}";
            var checkFunctionality = Utility.CallExternalMethod(assembly, "Quadato.EC.Web.Assembly", "Initialize", info, out object _);
            // The license is checked only when the Initialize call succeeded.
            var bInit = checkFunctionality && CheckLicenceAvailability();
            if (bInit)
            {
                _bCogineerInitialized = true;
                ProjectChangeHandler = new ProjectChangeEventHandler();
                AddOnLoadedEventHandler?.Dispose();
                AddOnLoadedEventHandler = null;
                return true;
            }
            // A failed init leaves no project watcher, and OnInit then subscribes for a retry.
            ProjectChangeHandler = null;
            return false;
        }

        public bool OnExit()
        {
            // Shutdown stops redraws on idle; the project watcher is not disposed here.
            ProjectChangeHandler?.Shutdown();
            AddOnLoadedEventHandler?.Dispose();
            AddOnLoadedEventHandler = null;
            return true;
        }
    }
}
