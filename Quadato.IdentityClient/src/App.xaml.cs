/*
 * Starts the helper: the constructor reads the session id from the command line, loads the calling
 * parameters from shared memory, chooses and prepares a browser engine, then hands the requested
 * command to a worker thread. ExecuteCommand lets only one process run at a time through a named
 * mutex. It calls Init before each of signin, signout, getAuthData or deleteBrowserCookies, and
 * passes the outcome to the EAuthorization instance through Exit. ReadCallingParameters fills
 * _eplAuthOptions, which ExecuteCommand reads later, so it must run first. Every path ends in
 * Shutdown, with the final status code as the process exit code, and the Exit handler logs that
 * code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quadato.IdentityClient.Common;
using Quadato.IdentityClient.Core;
using Newtonsoft.Json;

using log4net;
using log4net.Util;

namespace Quadato.IdentityClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Dispatcher of the thread that constructed the app, captured in LoadApp; ShutDownApp uses
        /// it to run Shutdown on that thread when called from the worker task.
        /// </summary>
        public Dispatcher AppDispatcher
        {
            get;
            private set;
        }
        public App()
        {
            // With explicit shutdown, closing windows does not end the app; it ends only through
            // the Shutdown calls in this class.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            _assemblyResolver = new BindingRedirectAssemblyResolver();

            LoadApp();
        }

        /// <summary>
        /// NoInlining keeps this body a separate JIT unit, so the assemblies its types come from
        /// are loaded only when it is first called, which is after the resolver in the constructor
        /// exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadApp()
        {
            // Set once the command has been handed to the worker task; while it stays false, the
            // end of this method reports the failure and shuts down with -1.
            bool TerminateApp = false;
            AppDispatcher = Dispatcher.CurrentDispatcher;

            // The instance from GetInstance is kept in _authInstance and used by every later step,
            // including the Exit handler.
            _authInstance = EAuthorization.GetInstance();
            _authInstance.AppDispatcher = AppDispatcher;

            // Logging setup is best effort: any failure here is swallowed and startup continues.
            try
            {
                // Set before GetLogger; the path resolves under the %public% folder, for example
                // C:\Users\Public\QUADATO\IdentityClient\IdentityClient.log when %public% is
                // C:\Users\Public.
                GlobalContext.Properties["LogFileName"] = Path.Combine(Environment.ExpandEnvironmentVariables("%public%"), @"QUADATO\IdentityClient\IdentityClient.log");
                logger = LogManager.GetLogger("IdentityClient");
                // Logs every first-chance exception, including those later swallowed by the empty
                // catch blocks in this class, except ones whose Source contains WebView2 and whose
                // Message contains Method not found, both compared without regard to case.
                AppDomain.CurrentDomain.FirstChanceException += delegate (object sender, FirstChanceExceptionEventArgs e)
                {
                    // WebView2 changed the internal exception
                    // Source:WebView2Loader Message:Method not found
                    if (e != null && e.Exception?.Source?.IndexOf("WebView2", StringComparison.InvariantCultureIgnoreCase) >= 0 && e.Exception?.Message?.IndexOf("Method not found", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                    }
                    else
                    {
                        logger.ErrorFormat("Exception Thrown: {0}\n{1}", e.Exception.Message, e.Exception.StackTrace);
                    }
                };

                // The logged version is the file version of this executable, read from its
                // location on disk.
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                logger.Info("###############################################################################");
                logger.InfoFormat("Application start. Version: {0}", fileVersionInfo.FileVersion);
            }
            catch (Exception) { }


            // Records whether CEF was initialised, so the Exit handler deinitialises it only in
            // that case.
            bool bDeinitCef = false;
            // Holds the outcome of the last step, or a failure carrying the message of an
            // exception thrown below; on failure it is what Exit receives.
            IdentityResponse readCallParamResponse = new IdentityResponse();

            try
            {
                AppConfiguration.GetConfiguration(false);

                readCallParamResponse = ReadCallingParameters();
                // The engine choice depends on Global.UseWebView2, which ReadCallingParameters
                // sets, so this branch must come after that call.
                if (readCallParamResponse.IsSuccess)
                {
                    if (!Global.UseWebView2)
                    {
                        readCallParamResponse = _authInstance.InitCef(_eplAuthOptions);
                        bDeinitCef = true;
                    }
                    else
                    {
                        readCallParamResponse = _authInstance.InitWebView2Environment(_eplAuthOptions);
                    }

                    // Only a successful engine initialisation starts the command; ExecuteCommand
                    // then runs on a thread-pool thread and owns the rest of the run, including
                    // shutdown.
                    if (IdentityStatusCode.Success == readCallParamResponse?.StatusCode)
                    {
                        TerminateApp = true;
                        Task.Run(this.ExecuteCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                readCallParamResponse = new IdentityResponse { Message = ex.Message, StatusCode = IdentityStatusCode.ExitFaild };
            }

            // Any failure before the command starts is reported through Exit with the last
            // response produced, then the app shuts down with exit code -1.
            if (!TerminateApp)
            {
                try
                {
                    _authInstance.Exit(IntPtr.Zero, _eplAuthOptions?.ClientId, readCallParamResponse);
                }
                catch (Exception) { }

                this.Shutdown(-1);
            }

            // Runs on shutdown: releases CEF only when it was initialised above, then logs the
            // final Environment.ExitCode.
            this.Exit += delegate (object sender, ExitEventArgs args)
            {
                try
                {
                    if (bDeinitCef)
                    {
                        _authInstance.DeinitCef();
                    }
                }
                catch (Exception) { }
                logger.InfoFormat("Application exit - ExitCode= {0}", Environment.ExitCode);
                logger.Info("###############################################################################");
            };
        }

        /// <summary>
        /// Reads the --id argument, loads the JSON calling parameters from shared memory, validates
        /// them and fills _eplAuthOptions, EHttpClient.ProxyConfiguration and the Global settings;
        /// any failed status is also passed to ErrorStartingApp in the finally block.
        /// </summary>
        private IdentityResponse ReadCallingParameters()
        {
            IdentityResponse response = new IdentityResponse();
            // Starts as an empty instance, so the finally block can read area.ClientId even when
            // parsing never happens.
            var area = new CallingParameter();
            try
            {
                string identifier = string.Empty;

                // check if the memory mapping file identifier is present in the parameter GUID
                string[] args = Environment.GetCommandLineArgs();
                if (args.Length != 0)
                {
                    try
                    {
                        var argsLength = args.Length;
                        // Takes the value after the first --id; for the arguments app.exe --id ABC
                        // the loop stops at i = 1 and takes ABC, which then fails the Guid check
                        // below, while a trailing --id with nothing after it is ignored by the
                        // bound check.
                        for (int i = 0; i < argsLength; i++)
                        {
                            if (args[i] == "--id" && i + 1 < argsLength)
                            {
                                identifier = args[i + 1];
                                break;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                // Guid.TryParse accepts the usual formats, with or without braces and hyphens;
                // anything else ends the run here.
                if (string.IsNullOrWhiteSpace(identifier) || !Guid.TryParse(identifier, out _))
                {
                    response.Message = "Parameter 'id' is missing or invalid!";
                    response.StatusCode = IdentityStatusCode.ExitFaild;
                    return response;
                }

                // Stored before ReadCallingParameter, which is given no id of its own.
                Global.SharedMemoryId = identifier;

                IdentityStatusCode resp = Quadato.IdentityClient.Core.Common.MemoryMappedAuthData.ReadCallingParameter(out string commandParameter);
                // When the read fails or returns blank text, area stays the empty default and the
                // Command check below rejects it.
                if (IdentityStatusCode.Success == resp && !string.IsNullOrWhiteSpace(commandParameter))
                {
                    try
                    {
                        // With Ignore, null JSON values leave the defaults of CallingParameter in
                        // place.
                        JsonSerializerSettings settings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                        };
                        area = JsonConvert.DeserializeObject<CallingParameter>(commandParameter, settings);
                    }
                    catch (Exception)
                    {
                        response.Message = "Error parsing the calling parameters!";
                        response.StatusCode = IdentityStatusCode.ExitFaild;
                        return response;
                    }
                }

                // DeserializeObject yields null for input such as the JSON literal null.
                if (area == null)
                {
                    response.Message = "Error parsing the calling parameters!";
                    response.StatusCode = IdentityStatusCode.ExitFaild;
                    return response;
                }

                try
                {
                    // Culture defaults to en-US when Locale is absent; an unknown culture name
                    // throws, the exception is ignored and the thread culture stays unchanged.
                    Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(area.Locale ?? "en-US");
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(area.Locale ?? "en-US");
                }
                catch (Exception) { }

                // Command and ClientId must be present here; the Command value itself is only
                // matched later, in ExecuteCommand.
                if (string.IsNullOrWhiteSpace(area.Command))
                {
                    string command = !string.IsNullOrWhiteSpace(area.Command) ? area.Command : "null";
                    response.Message = "Command is invalid. command=" + command;
                    response.StatusCode = IdentityStatusCode.ExitFaild;
                    return response;
                }

                if (string.IsNullOrWhiteSpace(area.ClientId))
                {
                    var clientId = !string.IsNullOrWhiteSpace(area.ClientId) ? area.ClientId : "null";
                    response.Message = "ClientId is invalid. clientId=" + clientId;
                    response.StatusCode = IdentityStatusCode.ExitFaild;
                    return response;
                }

                // Mode is matched case-sensitively; any other value, or none, keeps Interactive.
                ApplicationMode eAppMode = ApplicationMode.Interactive;
                switch (area.Mode)
                {
                    case "interactive":
                        {
                            eAppMode = ApplicationMode.Interactive;
                            break;
                        }
                    case "batch":
                        {
                            eAppMode = ApplicationMode.Batch;
                            break;
                        }
                }

                // These options are read by the engine initialisation in LoadApp and by every
                // command in ExecuteCommand.
                _eplAuthOptions = new EplAuthOptions
                {
                    LocalesDirPath = Path.Combine(Shared.IdentityClientProgramRoot, "locales"),
                    ClientId = area.ClientId,
                    Command = area.Command,
                    Mode = eAppMode,
                    CachePath = area.CachePath,
                };

                EHttpClient.ProxyConfiguration = area.ProxyConfig;
                Global.Locale = area.Locale;

                // use the configured value of the UseWebView2 flag if present
                if (Global.UseWebView2FromConfiguration.HasValue)
                {
                    Global.UseWebView2 = Global.UseWebView2FromConfiguration.Value;
                }
                else // set Global.UseWebView2 dynamically
                {
                    // Without a configured value, only the client id DesktopPlatform uses CEF;
                    // every other client id selects WebView2.
                    if (_eplAuthOptions.ClientId != "DesktopPlatform")
                    {
                        Global.UseWebView2 = true;
                    }
                    else
                    {
                        Global.UseWebView2 = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the message that LoadApp later passes to Exit.
                response.Message = ex.Message;
                response.StatusCode = IdentityStatusCode.ExitFaild;
            }
            finally
            {
                // Every failed status, whether from an early return or from the catch, is passed
                // to ErrorStartingApp together with whatever ClientId has been parsed so far.
                if (response.StatusCode != IdentityStatusCode.Success)
                {
                    ErrorStartingApp(area.ClientId, response);
                }
            }

            return response;
        }

        /// <summary>
        /// Runs on a thread-pool thread started by LoadApp; the result starts as a generic failure,
        /// is replaced by the command's response, and always ends the process through ShutDownApp
        /// with its status code.
        /// </summary>
        private void ExecuteCommand()
        {
            IdentityResponse response = null;

            try
            {
                response = new IdentityResponse { StatusCode = IdentityStatusCode.ExitFaild, Message = "Authentication error!" };

                // only one instance of Quadato.IdentityClient.exe can run at the same time
                bool mutexLocked = false;
                // Named mutex shared across processes, so a second instance waits here until the
                // first one releases it.
                using (Mutex myMutex = new Mutex(false, "EIC_0BF66609-4AA0-4C92-AB57-ADFBE8C279D3"))
                {
                    uint numOperations = 0;
                    // Up to 20 attempts, 300 ms apart; WaitOne without a timeout blocks until it
                    // returns true, so the loop repeats only after WaitOne throws, and the third
                    // exception ends the run.
                    while (++numOperations <= 20)
                    {
                        try
                        {
                            mutexLocked = myMutex.WaitOne();
                            if (mutexLocked)
                            {
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            if (3 == numOperations)
                            {
                                response.Message = @"Please kill all Quadato.IdentityClient.exe processes in the Windows Task Manager and try again.";
                                response.StatusCode = IdentityStatusCode.ExitFaild;
                                // Returning here still passes through the outer finally, so the
                                // app exits with ExitFaild and the message above.
                                return;
                            }
                        }
                        Thread.Sleep(300);
                    }

                    if (mutexLocked)
                    {
                        try
                        {
                            // Each known command calls Init first and runs only if Init succeeds;
                            // an exception keeps the last response, such as the initial Authentication
                            // error, with the status ExitFaild.
                            switch (_eplAuthOptions.Command)
                            {
                                case "signin":
                                    {
                                        try
                                        {
                                            response = _authInstance.Init(IntPtr.Zero, _eplAuthOptions);
                                            if (IdentityStatusCode.Success == response.StatusCode)
                                            {
                                                // .Result blocks this worker thread until the
                                                // asynchronous sign-in completes; signout and
                                                // getAuthData below wait the same way.
                                                response = _authInstance.Signin(IntPtr.Zero, _eplAuthOptions.ClientId, _eplAuthOptions.Mode).Result;
                                            }
                                        }
                                        catch (Exception) { response.StatusCode = IdentityStatusCode.ExitFaild; }
                                        break;
                                    }
                                case "signout":
                                    {
                                        try
                                        {
                                            response = _authInstance.Init(IntPtr.Zero, _eplAuthOptions);
                                            if (IdentityStatusCode.Success == response.StatusCode)
                                            {
                                                response = _authInstance.Signout(IntPtr.Zero, _eplAuthOptions.ClientId, _eplAuthOptions.Mode).Result;
                                            }
                                        }
                                        catch (Exception) { response.StatusCode = IdentityStatusCode.ExitFaild; }
                                        break;
                                    }
                                case "getAuthData":
                                    {
                                        try
                                        {
                                            response = _authInstance.Init(IntPtr.Zero, _eplAuthOptions);
                                            if (IdentityStatusCode.Success == response.StatusCode)
                                            {
                                                response = _authInstance.GetAuthData(IntPtr.Zero, _eplAuthOptions.ClientId, _eplAuthOptions.Mode).Result;
                                            }
                                        }
                                        catch (Exception) { response.StatusCode = IdentityStatusCode.ExitFaild; }
                                        break;
                                    }
                                case "deleteBrowserCookies":
                                    {
                                        try
                                        {
                                            response = _authInstance.Init(IntPtr.Zero, _eplAuthOptions);
                                            if (IdentityStatusCode.Success == response.StatusCode)
                                            {
                                                // Unlike the other commands, DeleteBrowserCookies
                                                // runs synchronously and takes no client id or mode.
                                                response = _authInstance.DeleteBrowserCookies(IntPtr.Zero);
                                            }
                                        }
                                        catch (Exception) { response.StatusCode = IdentityStatusCode.ExitFaild; }
                                        break;
                                    }
                                // An unknown command returns before Exit is called; the finally
                                // below still releases the mutex and the outer finally shuts down
                                // with ExitFaild.
                                default:
                                    {
                                        response.Message = "Command parameter is invalid. command=" + _eplAuthOptions.Command;
                                        response.StatusCode = IdentityStatusCode.ExitFaild;
                                        return;
                                    }
                            }

                            try
                            {
                                // Exit receives the final response whether the command succeeded
                                // or not.
                                _authInstance.Exit(IntPtr.Zero, _eplAuthOptions.ClientId, response);
                            }
                            catch (Exception) { }
                        }
                        catch (Exception ex)
                        {
                            response.Message = ex.Message;
                            response.StatusCode = IdentityStatusCode.ExitFaild;
                        }
                        finally
                        {
                            // Once the mutex is acquired it is released on every path, including
                            // the early return for an unknown command.
                            myMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                response = new IdentityResponse { Message = ex.Message, StatusCode = IdentityStatusCode.ExitFaild };
            }
            finally
            {
                // The exit code is the numeric value of the final status, or ExitFaild when no
                // response exists.
                IdentityStatusCode startedStatus = response?.StatusCode ?? IdentityStatusCode.ExitFaild;
                this.ShutDownApp((int)startedStatus);
            }
        }

        /// <summary>
        /// Sets Environment.ExitCode first, then calls Shutdown on the dispatcher thread: directly
        /// when already on it, otherwise queued with InvokeAsync, since ExecuteCommand calls this
        /// from the worker task; nothing is queued once the dispatcher has begun shutting down.
        /// </summary>
        private void ShutDownApp(int exitCode)
        {
            System.Environment.ExitCode = exitCode;
            try
            {
                if (AppDispatcher != null)
                {
                    if (!AppDispatcher.HasShutdownStarted)
                    {
                        if (AppDispatcher.CheckAccess())
                        {
                            this.Shutdown(exitCode);
                        }
                        else
                        {
                            AppDispatcher.InvokeAsync(delegate
                            {
                                this.Shutdown(exitCode);
                            });
                        }
                    }
                }
                else
                {
                    this.Shutdown(exitCode);
                }
            }
            catch (Exception)
            {
                // If the dispatcher checks throw, Shutdown is called directly from the current
                // thread.
                this.Shutdown(exitCode);
            }
        }

        #region fields
        BindingRedirectAssemblyResolver _assemblyResolver;
        /// <summary>
        /// Filled by ReadCallingParameters and read by LoadApp and ExecuteCommand.
        /// </summary>
        EplAuthOptions _eplAuthOptions;
        EAuthorization _authInstance;
        ILog logger;
        #endregion
    }
}
