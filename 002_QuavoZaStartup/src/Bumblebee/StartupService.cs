/*
 * Drives application startup as a chain of steps that each gather one missing piece of state into
 * a StartupParameters object. After each step, CollectNextParameterOrStart runs again and checks,
 * in a fixed order, the service URL, translations, launcher version, credentials, user
 * information, system access, system status, terms of service, cache and file updates, entry point
 * and client, then calls the entry point's Start. Slow steps run through
 * MainThreadCallbackBackgroundAction, whose result delegate records the outcome and calls the
 * chain again. Missing user input is requested through a launcher page or, when there is no
 * window, raised as an exception. Failures are routed to the one exceptionTarget delegate made in
 * StartDesktopClient, while PrepareEntryPointSilent performs the same preparation synchronously
 * without any UI for integration hosts and the simulation robot.
 */
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Async;
using QuavoZa.Communication.Bumblebee.Language;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Net;
using QuavoZa.Startup.Bumblebee.Client;
using QuavoZa.Startup.Bumblebee.Disk;
using QuavoZa.Startup.Bumblebee.UI;
using QuavoZa.Startup.Bumblebee.UI.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee
{
    /// <summary>
    /// Holds no per-launch state of its own; everything a launch collects travels in the
    /// StartupParameters instance and in the delegates passed from step to step, so the same static
    /// methods serve every launch.
    /// </summary>
    public static class StartupService
    {
        /// <summary>
        /// Option keys are matched case-insensitively against parameters.Options; the value of the
        /// simulate option is passed to InvokeRobot as its SQL connection string, and the value of
        /// the config key as the robot key.
        /// </summary>
        private static string SIMULATE_OPTION = "simulate";
        private static string SIMULATE_CONFIG_KEY = "roboconfig";
        /// <summary>
        /// Upper bound for WaitForLauncherUpdateToBeResolved; at its 500 ms polling step this
        /// allows about 80 checks before giving up.
        /// </summary>
        private static readonly TimeSpan WAIT_FOR_LAUNCHER_RESOLVED_TIME = TimeSpan.FromSeconds(40);
        /// <summary>
        /// Shared polling gap for the maintenance-mode waits in WaitForSomethingButMaintenanceMode
        /// and ResolveSystemStatus.
        /// </summary>
        private static readonly TimeSpan SYSTEM_STATUS_POLLING_INTERVAL = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Minimum durations for the cache-clearing and terms-acceptance steps: their background
        /// work sleeps in 10 ms slices until this much time has passed since it began, even if the
        /// real work finished sooner.
        /// </summary>
        private static readonly TimeSpan SHORTEST_CLEAR_TIME = TimeSpan.FromSeconds(1.2);
        private static readonly TimeSpan SHORTEST_ACCEPT_TIME = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Deadline used only by PrepareEntryPointSilent: ResolveSystemStatus keeps polling a
        /// system in maintenance mode for up to this long, about 120 polls at the 5 second
        /// interval, before throwing.
        /// </summary>
        private static TimeSpan WAIT_FOR_SERVICE_TO_LEAVE_MAINTENANCE_MODE = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Starts QuavoZa 
        /// </summary>
        public static void StartQuavoZa(IOwnerProcess ownerProcess, IStartupParameters parameters, IBinaryLink wideSocket)
        {
            // Simulation needs both the simulate option and the config option; with only the
            // simulate option present, the launch falls through to the normal checks below.
            if (parameters.Options != null && parameters.Options.Any(x => x.Key.Equals(SIMULATE_OPTION, StringComparison.OrdinalIgnoreCase)))
            {
                if (parameters.Options.Any(x => x.Key.Equals(SIMULATE_CONFIG_KEY, StringComparison.OrdinalIgnoreCase)))
                {
                    // First cannot fail here, because both Any checks above passed for these same
                    // key comparisons.
                    InvokeRobot(ownerProcess, parameters.Options.First(x => x.Key.Equals(SIMULATE_OPTION, StringComparison.OrdinalIgnoreCase)).Value, parameters.Options.First(x => x.Key.Equals(SIMULATE_CONFIG_KEY, StringComparison.OrdinalIgnoreCase)).Value, wideSocket);

                    return;
                }
            }

            // A host id means the caller wants an integration service host, which
            // LoadIntegrationService loads from the entry point; the desktop flow refuses it with
            // an exception instead of ignoring it.
            if (!string.IsNullOrWhiteSpace(parameters.IntegrationServiceHostId))
            {
                throw new Exception("There is an integration service host id {" + parameters.IntegrationServiceHostId + "} among the startup pareameters. Please use correct method to load the integration service host.");
            }

            StartDesktopClient(ownerProcess, parameters, wideSocket);
        }

        /// <summary>
        /// Starts QuavoZa client with desktop interaction.
        /// </summary>
        private static void StartDesktopClient(IOwnerProcess ownerProcess, IStartupParameters parameters, IBinaryLink wideSocket)
        {
            // Declared before the lambda and captured by it, so the handler sees the window once
            // it is assigned below; until then, and for the whole launch when desktop interaction
            // is not allowed, it stays null.
            LauncherWindow containerForm = null;

            // Single failure sink shared by the steps of the chain. Without a window, the error
            // goes to the owner's exception feedback and the process exits; with a window, it is
            // shown as a page whose close action exits the process.
            Action<Exception> exceptionTarget = (ex) =>
            {
                if (containerForm == null)
                {
                    ownerProcess.InitExceptionFeedback.ExceptionFeedback(ex, "StartDesktopClient");
                    ownerProcess.Exit();
                    return;
                }

                Control page;
                // Connection and proxy failures get a translated message with the exception text
                // as its argument; every other exception gets the generic ExceptionPage with the
                // full exception.
                if (ex is CannotConnectException)
                {
                    var msgPage = new CannotStartPage();
                    msgPage.Init(StartupTranslator.GetText("There seems to be a network problem. Could not connet to at least one required service ([ARG1]).¤arg1=a short error message", ex.Message), () => ownerProcess.Exit());
                    page = msgPage;
                }
                else if (ex is ProxyException)
                {
                    var msgPage = new CannotStartPage();
                    msgPage.Init(StartupTranslator.GetText("There seems to be a problem with your {<proxy settings>}. Could not connet to at least one required service. Please check your computer's {<proxy settings>} ([ARG1]).¤arg1=a short error message", ex.Message), () => ownerProcess.Exit());
                    page = msgPage;
                }
                else
                {
                    var pageEx = new ExceptionPage();
                    pageEx.Init(ex, () => ownerProcess.Exit());
                    page = pageEx;
                }

                // Resets the busy cursor that ShowProgress sets, since a failing step never
                // reaches its own continuation.
                containerForm.Cursor = Cursors.Default;
                containerForm.ShowContent(page, LauncherPageFormatEnum.WithLogotype);
            };

            try
            {
                // Lock input parameters to avoid later updates creating paradoxes.
                var param = new StartupParameters(parameters);

                if (ownerProcess.AllowDesktopInteraction)
                {
                    // Show user interaction form
                    containerForm = new LauncherWindow();
                    // Closing the window at any stage, including on an error or prompt page, ends
                    // the owner process.
                    containerForm.FormClosing += (s, e) => ownerProcess.Exit();

                    containerForm.Show();
                }

                // Start the whole thing
                CollectNextParameterOrStart(ownerProcess, param, containerForm, wideSocket, exceptionTarget);
            }
            catch (Exception ex)
            {
                // Catches what the first pass of the chain throws before it hands work to a
                // background action.
                exceptionTarget(ex);
            }
        }

        /// <summary>
        /// Fire-and-forget load of launcher metadata that runs alongside the rest of the chain;
        /// nothing in the chain waits for it.
        /// </summary>
        private static void BeginLoadLauncherData(StartupParameters parameters, ILauncherMetaDataProvider launcherDataProvider)
        {
            // Set before the background work starts, so later passes of
            // CollectNextParameterOrStart, which test this flag, do not start a second load.
            parameters.LauncherMetaDataLoadStarted = true;

            MainThreadCallbackBackgroundAction<TryResult<LauncherMetaData>>.Execute(
                () => launcherDataProvider.GetInitialLauncherData(parameters.Language, parameters.CultureID, Environment.MachineName, Environment.UserName, Environment.UserDomainName),
                (result) =>
                {
                    // An unsuccessful result, an exception or the fourth callback all leave
                    // LauncherMetaData unchanged; the empty delegates below mean this load never
                    // stops the startup.
                    if (result.Success)
                    {
                        parameters.LauncherMetaData = result.Result;
                    }
                },
                (ex) =>
                {
                },
                () =>
                {
                }); // Silent fail
        }

        /// <summary>
        /// Fetches the signed-in user's profile; on success the chain continues, and on an
        /// unsuccessful result it ends in exceptionTarget instead of a prompt.
        /// </summary>
        private static void LoadUserInformation(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            // Progress is shown only when both a username and a password are present.
            if (!string.IsNullOrWhiteSpace(parameters.Username) && !string.IsNullOrEmpty(parameters.Password))
            {
                ShowProgress(ownerProcess, containerForm, "Getting to know you¤", new[] { "{<Loading>} {<user>} information...¤" });
            }

            MainThreadCallbackBackgroundAction<TryResult<UserInfo>>.Execute(
                () => parameters.GetUserService().GetUserInformation(parameters.Language),
                (result) =>
                {
                    if (result.Success)
                    {
                        parameters.UserInformation = result.Result;
                        // The user's stored language replaces the current one unless a language
                        // was forced; the next pass of the chain then switches StartupTranslator
                        // to it, so later pages appear in the user's language.
                        if (parameters.ForcedLanguage == LanguageEnum.Default)
                        {
                            parameters.Language = result.Result.Language;
                        }

                        CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                    }
                    else
                    {
                        exceptionTarget(new Exception("Could not load user information {" + parameters.Username + "}"));
                    }
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }

        /// <summary>
        /// Logs on with the collected username and password and stores the outcome in parameters
        /// whether it succeeded or not.
        /// </summary>
        private static void VerifyCredentials(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            if (!string.IsNullOrWhiteSpace(parameters.Username) && !string.IsNullOrEmpty(parameters.Password))
            {
                ShowProgress(ownerProcess, containerForm, "Verifying credentials¤", new[] { "Contacting logon service...¤"});
            }

            MainThreadCallbackBackgroundAction<TryResult<AuthenticationResult>>.Execute(
                () => parameters.GetAuthenticationService().Logon(parameters.Username, parameters.Password),
                (result) =>
                {
                    parameters.SetAuthenticationResult(result);
                    if (result.Success)
                    {
                        // Recording the pair lets IsGoodKnownUsernamePasswordCombination pass on
                        // the next run of the chain, so the same credentials are not verified
                        // twice.
                        parameters.AddKnownUsernamePasswordCombination(parameters.Username, parameters.Password);
                        CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                    }
                    else
                    {
                        // On failure, a LoginPage is shown so the user can correct the
                        // credentials; without a window, the message becomes an exception.
                        PromptPageOrThrowException<LoginPage>(ownerProcess, parameters, containerForm, wideSocket, "Credentials are bad or not set", exceptionTarget);
                    }
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }

        /// <summary>
        /// Builds the cached setup path from the version, zero-padded to eight digits; version 1234
        /// gives QuavoZaSetup00001234.exe inside the launcher setup folder.
        /// </summary>
        private static string GetLauncherSetupFileName(IFolderService folderService, int version)
        {
            return Path.Combine(folderService.GetLauncherSetupFolder(), "QuavoZaSetup" + version.ToString().PadLeft(8, '0') + ".exe");
        }

        /// <summary>
        /// Works out in the background whether a newer launcher exists and stores the answer with
        /// SetLauncherState; CheckLauncherUpdateState and WaitForLauncherUpdateToBeResolved read
        /// that state.
        /// </summary>
        private static void BeginResolveLauncherVersion(StartupParameters parameters, IBinaryLink wideSocket, Action<Exception> exceptionTarget, IOwnerProcess ownerProcess, IFolderService folderService)
        {
            // Marking the state Pending at once makes later checks fall through to the default
            // branch instead of starting another resolution, while the wait step still treats
            // Pending as unresolved.
            parameters.SetLauncherState(StartupParameters.LauncherVersionStateEnum.Pending, String.Empty);

            var launcherService = new LauncherFileServiceClient(wideSocket, WideServiceHelper.GetServicePageUri(parameters.WideUrl), ownerProcess.ClientId);

            MainThreadCallbackBackgroundAction<KeyValuePair<StartupParameters.LauncherVersionStateEnum, string>>.Execute(
                () =>
                {
                    var launcherInfo = launcherService.GetLauncherSetupInfo();

                    // Versions are compared against the Build part of this assembly's version
                    // only, not the full four-part version.
                    int myBuildVersion = Assembly.GetExecutingAssembly().GetName().Version.Build;

                    // Example with build 512: optional 530 with auto-update allowed downloads the
                    // setup and reports UpdateAvailable. With auto-update off, mandatory 520 gives
                    // Obsolete and mandatory 500 gives OK. The mandatory version is only looked at
                    // when the optional one is newer than this build.
                    if (launcherInfo.OptionalVersion > myBuildVersion)
                    {
                        if (LauncherFileServiceClient.AllowLauncherAutoUpdate)
                        {
                            string setupFileName = GetLauncherSetupFileName(folderService, launcherInfo.OptionalVersion);

                            // An already downloaded setup for that version is reused, so repeated
                            // launches do not fetch the same file again.
                            if (!File.Exists(setupFileName))
                            {
                                byte[] setupData = launcherService.GetSetupFileData(launcherInfo.OptionalVersion);

                                // Simple race condition resolution
                                if (!File.Exists(setupFileName))
                                {
                                    File.WriteAllBytes(setupFileName, setupData);
                                }
                            }

                            // The setup path travels as the second value of the pair into
                            // SetLauncherState.
                            return new KeyValuePair<StartupParameters.LauncherVersionStateEnum, string>(StartupParameters.LauncherVersionStateEnum.UpdateAvailable, setupFileName);
                        }
                        else if (launcherInfo.MandatoryVersion > myBuildVersion)
                        {
                            return new KeyValuePair<StartupParameters.LauncherVersionStateEnum, string>(StartupParameters.LauncherVersionStateEnum.Obsolete, string.Empty);
                        }
                    }

                    return new KeyValuePair<StartupParameters.LauncherVersionStateEnum, string>(StartupParameters.LauncherVersionStateEnum.OK, string.Empty);
                },
                (result) => parameters.SetLauncherState(result.Key, result.Value),
                (ex) => exceptionTarget(ex),
                () => { }); // Silent fail BeginResolveLauncherVersion
        }

        /// <summary>
        /// Returns true when this launch has been handed off (setup started, or process told to
        /// exit) and the caller must stop; false means the chain may continue.
        /// </summary>
        private static bool CheckLauncherUpdateState(StartupParameters parameters, IBinaryLink wideSocket, Action<Exception> exceptionTarget, IOwnerProcess ownerProcess, IFolderService folderService)
        {
            switch (parameters.LauncherVersionState)
            {
                // Unknown starts the background check and then returns false, so the chain keeps
                // collecting other parameters while the version is resolved.
                case (StartupParameters.LauncherVersionStateEnum.Unknown):
                    BeginResolveLauncherVersion(parameters, wideSocket, exceptionTarget, ownerProcess, folderService);
                    break;
                case (StartupParameters.LauncherVersionStateEnum.UpdateAvailable):
                    // A pending update takes over the launch: the setup is started and the owner
                    // process exits.
                    ExecuteSetupAndExit(parameters, ownerProcess, folderService, exceptionTarget);
                    return true;
                case (StartupParameters.LauncherVersionStateEnum.Obsolete):
                    ownerProcess.InitMessageFeedback.FeedbackMessage(StartupTranslator.GetText("{QuavoZa's} software must be updated, please contact your administrator.¤"));
                    ownerProcess.Exit();
                    return true;
                // Pending also reaches this default branch, so the check does not block; the
                // status switch later waits for it through WaitForLauncherUpdateToBeResolved.
                case (StartupParameters.LauncherVersionStateEnum.OK):
                default:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Tells the user an update will be installed, starts the setup file and exits; a failure
        /// to start the process becomes an exceptionTarget error carrying the setup path and the
        /// transform.
        /// </summary>
        private static void ExecuteSetupAndExit(StartupParameters parameters, IOwnerProcess ownerprocess, IFolderService folderService, Action<Exception> exceptionTarget)
        {
            ownerprocess.InitMessageFeedback.FeedbackMessage(StartupTranslator.GetText("There is an update available for {QuavoZa}. The application will now close and automatically install the update. Please make sure that no instance of {QuavoZa} is running.¤"));
            // Takes the first transform file the folder service reports, or an empty string when
            // there is none, which leads to a plain launch without arguments.
            var transform = folderService.GetQuavoZaLauncherSetupTransformFiles().DefaultIfEmpty(String.Empty).First();

            try
            {
                if (string.IsNullOrWhiteSpace(transform))
                {
                    System.Diagnostics.Process.Start(parameters.LauncherSetupPath);
                }
                else
                {
                    // With transform C:\t.mst, the argument becomes /v"TRANSFORMS=\"C:\t.mst\"",
                    // with the transform path wrapped in escaped quotes inside a /v quoted value.
                    System.Diagnostics.Process.Start(parameters.LauncherSetupPath, "/v\"TRANSFORMS=\\\"" + transform + "\\\"\"");
                }
                ownerprocess.Exit();
            }
            catch (Exception ex)
            {
                exceptionTarget(new Exception("Could not start setup: " + parameters.LauncherSetupPath + Environment.NewLine + "Transform file: " + transform + Environment.NewLine + "See inner exception for details", ex));
            }
        }

        /// <summary>
        /// Blocks a background thread until the launcher version leaves Unknown and Pending or the
        /// 40 second limit passes, then either continues the chain or reports failure.
        /// </summary>
        private static void WaitForLauncherUpdateToBeResolved(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            ShowProgress(ownerProcess, containerForm, "Resolving {QuavoZa} start software status¤", new[] { StartupTranslator.GetText("Waiting for some results to pop in...¤") });

            MainThreadCallbackBackgroundAction<bool>.Execute(
                () =>
                {
                    var timeout = DateTime.Now.Add(WAIT_FOR_LAUNCHER_RESOLVED_TIME);
                    int checkCount = 0;
                    // The state is read from parameters, which BeginResolveLauncherVersion's
                    // result callback updates, so this loop sees the change made by that other
                    // action.
                    while( (parameters.LauncherVersionState == StartupParameters.LauncherVersionStateEnum.Unknown || parameters.LauncherVersionState == StartupParameters.LauncherVersionStateEnum.Pending) && timeout > DateTime.Now)
                    {
                        System.Threading.Thread.Sleep(500);
                        checkCount++;

                        // At 500 ms per check, the first reassurance appears after about 5 seconds
                        // (10 checks) and the second after about 12.5 seconds (25 checks).
                        switch(checkCount)
                        {
                            case (10):
                                ownerProcess.InitProgressFeedback.FeedbackProgress(StartupTranslator.GetText("Still waiting, please have patience...¤"));
                                break;
                            case (25):
                                ownerProcess.InitProgressFeedback.FeedbackProgress(StartupTranslator.GetText("I'm beginning to think that something went wrong, but let's wait just a little bit more.¤"));
                                break;

                        }
                    }

                    // Re-evaluated after the loop, so a timeout gives false while a state set
                    // during the last sleep still counts as resolved.
                    return parameters.LauncherVersionState != StartupParameters.LauncherVersionStateEnum.Unknown && parameters.LauncherVersionState != StartupParameters.LauncherVersionStateEnum.Pending;
                },
                (result) =>
                {
                    if (result)
                    {
                        CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                    }
                    else
                    {
                        exceptionTarget(new Exception("Could not verify launcher status."));
                    }
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }


        /// <summary>
        /// This is quite simple function. It takes what it can get and then call itself. When all parameters are collected it will give a recursive upp and start QuavoZa.
        /// </summary>
        private static void CollectNextParameterOrStart(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            // Update translation
            if (parameters.ForcedLanguage != LanguageEnum.Default)
            {
                // A forced language overrides both the translator and parameters.Language on every
                // pass, so the forced value wins even after other steps change Language.
                StartupTranslator.Language = parameters.ForcedLanguage;
                parameters.Language = parameters.ForcedLanguage;
            }
            else
            {
                StartupTranslator.Language = parameters.Language;
            }

            // The service URL comes first because every service client below is built from it;
            // QueryWideUrl forces the prompt even when a URL is already known.
            if (string.IsNullOrWhiteSpace(parameters.WideUrl) || parameters.QueryWideUrl)
            {
                PromptPageOrThrowException<WideUrl>(ownerProcess, parameters, containerForm, wideSocket, "Wide url is not set", exceptionTarget);
                return;
            }

            var folderService = FolderService.Current;

            // Built once per launch: phrase providers from live updates cached in the language
            // folder come first, followed by the embedded ones, and the result is kept in
            // parameters and handed to StartupTranslator.
            if (parameters.TranslatorProvider == null)
            {
                var wideDataService = new WideLanguageServiceClient(wideSocket, WideServiceHelper.GetServicePageUri(parameters.WideUrl), ownerProcess.ClientId);

                var providerList = LiveUpdatePhrasesFailSafe.GetLiveUpdatePhraseProviders(wideDataService, folderService.GetLanguageCacheFolder())
                    .Concat(LanguageResourceHelper.GetEmbeddedPhraseProviders());

                parameters.TranslatorProvider = new TranslatorProvider(providerList);
                StartupTranslator.SetProvider(parameters.TranslatorProvider);
            }

            // Checked before credentials, so an available update or an obsolete launcher stops the
            // launch before the user is asked to log in.
            if (CheckLauncherUpdateState(parameters, wideSocket, exceptionTarget, ownerProcess, folderService))
            {
                return;
            }

            var uri = WideServiceHelper.GetServicePageUri(parameters.WideUrl);

            // The link, service address and owner process are bound into parameters before any of
            // the parameters' Get...Service calls used by the steps below.
            parameters.SetWideBinaryLink(wideSocket, uri);
            parameters.SetOwnerProcess(ownerProcess);

            if(!parameters.LauncherMetaDataLoadStarted)
            {
                var launcherDataProvider = new LauncherMetaDataProviderClient(wideSocket, uri, ownerProcess.ClientId);
                BeginLoadLauncherData(parameters, launcherDataProvider);
            }

            // From here on, each missing item starts one step and returns; that step's callback
            // re-enters this method, so the checks above run again on every pass and each item is
            // collected in turn.
            if (!parameters.IsGoodKnownUsernamePasswordCombination(parameters.Username, parameters.Password))
            {
                VerifyCredentials(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                return;
            }

            // If a user logged in, but user information is not set
            if (parameters.UserInformation == null)
            {
                LoadUserInformation(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                return;
            }

            // Append extra recent users 
            DefaultParameterService.AppendRecentUser(folderService, parameters.Username);

            // A null or empty access list triggers the load; LoadSystemAccess only stores a
            // non-empty list, so an empty answer never reaches the checks below.
            if (parameters.UserAccess == null || !parameters.UserAccess.Any())
            {
                LoadSystemAccess(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                return;
            }

            // Show advanced user interface.
            if (parameters.ShowAdvancedOptions && containerForm != null)
            {
                // The advanced page is shown on each pass while ShowAdvancedOptions is set and a
                // window exists; without a window, the option does not stop the chain here.
                PromptPageOrThrowException<AdvancedOptionsPage>(ownerProcess, parameters, containerForm, wideSocket, "", exceptionTarget);
                return;
            }
            // Translate possible default system id to system id
            if (!string.IsNullOrWhiteSpace(parameters.DefaultSystemId) && !parameters.UserAccess.Any(x => x.System.Key.Equals(parameters.DefaultSystemId, StringComparison.OrdinalIgnoreCase)))
            {
                // Lets DefaultSystemId be given as a display name: with an access entry of Key
                // "S01" and Text "Sales", a DefaultSystemId of "Sales" becomes "S01". Names that
                // match nothing are left as they are.
                var getSystem = parameters.UserAccess.Where(x => x.System.Text.Equals(parameters.DefaultSystemId, StringComparison.OrdinalIgnoreCase));

                if(getSystem.Any())
                {
                    parameters.DefaultSystemId = getSystem.First().System.Key;
                }
            }

            // An explicit SystemId that the user has no access to stops the launch with an
            // exception rather than a prompt.
            if (!string.IsNullOrWhiteSpace(parameters.SystemId) && !parameters.UserAccess.Any(x => x.System.Key.Equals(parameters.SystemId, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception("Could not get access to system \"" + parameters.SystemId + "\"");
            }

            // With exactly one accessible system, that system is chosen, replacing any SystemId
            // given.
            if (parameters.UserAccess.Count() == 1)
            {
                parameters.SystemId = parameters.UserAccess.First().System.Key;
            }

            // Need to select
            if (!parameters.UserAccess.Any(x => x.System.Key.Equals(parameters.SystemId, StringComparison.OrdinalIgnoreCase)))
            {
                // Reached when SystemId is empty or unmatched and more than one system is
                // accessible; the page's continue action re-enters this method.
                PromptPageOrThrowException<SelectSystemPage>(ownerProcess, parameters, containerForm, wideSocket, "More than one system can be started with current parameters", exceptionTarget);
                return;
            }

            var systemToProceedWith = parameters.UserAccess.First(x => x.System.Key.Equals(parameters.SystemId, StringComparison.OrdinalIgnoreCase));

            // The status stored in the access entry decides the next step; only MaintenanceMode,
            // UnknownStatus and Online lead on toward starting, and statuses not listed below
            // raise an exception.
            SystemOnlineStatusEnum systemStatus = systemToProceedWith.System.OpenStatusInfo.SystemStatus;
            switch(systemStatus)
            {
                case(SystemOnlineStatusEnum.MaintenanceMode):
                    {
                        // Waiting updates the stored status and re-enters the chain, so this
                        // switch runs again with the fresh status.
                        WaitForSomethingButMaintenanceMode(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget, uri, systemToProceedWith);
                        return;
                    }


                case (SystemOnlineStatusEnum.NotPublished):
                case (SystemOnlineStatusEnum.UnknownSystem):
                    // An unpublished or unknown system sends the user back to system selection;
                    // without a window, this becomes an exception.
                    PromptPageOrThrowException<SelectSystemPage>(ownerProcess, parameters, containerForm, wideSocket, "The system \"" + systemToProceedWith.System.Text + "\" (" + systemToProceedWith.System.Key + ") is not known to be published", exceptionTarget);
                    return;

                default:
                    throw new Exception("Unknown system status: " + systemToProceedWith.System.OpenStatusInfo.SystemStatus.ToString());
                case (SystemOnlineStatusEnum.UnknownStatus):
                case (SystemOnlineStatusEnum.Online):
                    {
                        // System status is not known to be online. Wait before deciding what todo.
                        if ((systemToProceedWith.System.OpenStatusInfo == null) || systemToProceedWith.System.OpenStatusInfo.SystemStatus != SystemOnlineStatusEnum.Online)
                        {
                            // UnknownStatus lands here and is polled in the same way as
                            // maintenance mode.
                            WaitForSomethingButMaintenanceMode(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget, uri, systemToProceedWith);
                            return;
                        }

                        // A pending terms document blocks the start until it is accepted; the
                        // AcceptTermsOfService flag accepts it without showing the page.
                        if (systemToProceedWith.PendingTermsOfServiceAccept != null && !parameters.IsTermsOfServiceDocumentAccepted(systemToProceedWith.PendingTermsOfServiceAccept.DocumentId))
                        {
                            if (parameters.AcceptTermsOfService)
                            {
                                AcceptTermsOfService(ownerProcess, parameters, containerForm, wideSocket, systemToProceedWith.PendingTermsOfServiceAccept.DocumentId, exceptionTarget);
                                return;
                            }

                            PromptPageOrThrowException<AcceptTermsOfServicePage>(ownerProcess, parameters, containerForm, wideSocket, "Terms of service must be accepted", exceptionTarget);
                            return;
                        }

                        // Runs before the file update check; ClearSystemCacheFolder resets the
                        // flag, so the folder is cleared only once in a launch.
                        if (parameters.ClearLocalCache)
                        {
                            ClearSystemCacheFolder(folderService, ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                            return;
                        }

                        // FilesAreUpdated is keyed by system, so files are checked once per system
                        // in a launch; SkipClientFileUpdate bypasses the check entirely.
                        if (!parameters.SkipClientFileUpdate && !parameters.FilesAreUpdated(systemToProceedWith.System.Key))
                        {
                            EnsureFilesOnDisk(folderService, systemToProceedWith, ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                            return;
                        }

                        // Checked again here because the background resolution started earlier may
                        // have finished since the first check, and an update or an obsolete
                        // launcher must stop the launch before the client starts.
                        if(CheckLauncherUpdateState(parameters, wideSocket, exceptionTarget, ownerProcess, folderService))
                        {
                            return;
                        }

                        // While the state is still unresolved, the chain waits for the answer
                        // instead of starting the client with an unknown launcher state.
                        if (parameters.LauncherVersionState == StartupParameters.LauncherVersionStateEnum.Pending || parameters.LauncherVersionState == StartupParameters.LauncherVersionStateEnum.Unknown)
                        {
                            WaitForLauncherUpdateToBeResolved(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                            return;
                        }

                        // The entry point is resolved once and kept in parameters; its clients
                        // drive the selection below.
                        if (parameters.EntryPoint == null)
                        {
                            ResolveClientEntryPoint(ownerProcess, parameters, systemToProceedWith, folderService, containerForm, wideSocket, exceptionTarget);
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(parameters.ClientId))
                        {
                            var clients = parameters.EntryPoint.GetStartupClients();
                            // Same name-to-id translation as for systems: a DefaultClientId that
                            // matches no client id but matches a client's Text is replaced by that
                            // client's Id.
                            if (!string.IsNullOrWhiteSpace(parameters.DefaultClientId) && !clients.Any(x => x.Id.Equals(parameters.DefaultClientId, StringComparison.OrdinalIgnoreCase)))
                            {
                                var getClient = clients.Where(x => x.Text.Equals(parameters.DefaultClientId, StringComparison.OrdinalIgnoreCase));
                                if(getClient.Any())
                                {
                                    parameters.DefaultClientId = getClient.First().Id;
                                }
                            }

                            // No clients is fatal, a single client is chosen automatically, and
                            // several clients require the selection page.
                            if (!clients.Any())
                            {
                                throw new Exception("There are no clients available in entry point!");
                            }
                            else if (clients.Count() == 1)
                            {
                                parameters.ClientId = clients.First().Id;
                            }
                            else
                            {
                                PromptPageOrThrowException<SelectClientPage>(ownerProcess, parameters, containerForm, wideSocket, "There is more than one available client, and none has been selected", exceptionTarget);
                                return;
                            }
                        }

                        // Also guards a ClientId that came from the startup parameters rather than
                        // from the list above.
                        if (!parameters.EntryPoint.ClientExists(parameters.ClientId))
                        {
                            throw new Exception("Unknown client id {" + parameters.ClientId + "}");
                        }

                        // The owner process gets a last say; when BeforeStart returns false,
                        // nothing is started and the chain simply ends.
                        if (ownerProcess.BeforeStart(parameters))
                        {
                            try
                            {
                                // The chosen system, client and user are stored as defaults only
                                // once the owner has agreed to start.
                                DefaultParameterService.SetLastClientId(folderService, parameters.SystemId, parameters.ClientId);
                                DefaultParameterService.SetLastSystemId(folderService, parameters.SystemId);
                                DefaultParameterService.AppendRecentUser(folderService, parameters.Username);

                                ShowProgress(ownerProcess, containerForm, "Starting QuavoZa¤", new[] { "Calling entry point...¤" });

                                // The callback clears and hides the launcher window when the entry
                                // point invokes it; hiding does not close the window, so its
                                // FormClosing exit handler does not run.
                                parameters.EntryPoint.Start(parameters.ClientId, () =>
                                {
                                    if (containerForm != null)
                                    {
                                        containerForm.ClearContent();
                                        containerForm.Hide();
                                    }
                                });
                            }
                            catch (Exception ex)
                            {
                                exceptionTarget(ex);
                            }
                        }
                        // The start path ends here whether or not BeforeStart allowed the start.
                        return;
                    }
            }
        }

        /// <summary>
        /// Polls the open status service in the background until the system leaves maintenance mode
        /// and unknown status, then writes the new status into the access entry and re-runs the
        /// chain.
        /// </summary>
        private static void WaitForSomethingButMaintenanceMode(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget, Uri wideUri, UserAccess systemToProceedWith)
        {
            ShowProgress(ownerProcess, containerForm, "Preparing QuavoZa¤", GetUpdatingProgressPhrases());

            var openSystemStatusProvider = new OpenWideSystemStatusServiceClient(wideSocket, wideUri, ownerProcess.ClientId);
            MainThreadCallbackBackgroundAction<SystemOpenStatusInfo>.Execute(
                () =>
                {
                    SystemOpenStatusInfo result;
                    // An unknown status is polled too, so the caller does not ask again at once.
                    while ((result = openSystemStatusProvider.GetSystemStatus(systemToProceedWith.System.Key, parameters.Language)).SystemStatus == SystemOnlineStatusEnum.MaintenanceMode || result.SystemStatus == SystemOnlineStatusEnum.UnknownStatus)
                    {
                        // Keeps polling every 5 seconds for as long as one of those two statuses
                        // is returned; any other status, including NotPublished, ends the loop and
                        // is handled by the status switch on the next pass.
                        System.Threading.Thread.Sleep(SYSTEM_STATUS_POLLING_INTERVAL);
                    }
                    return result;
                },
                (r) =>
                {
                    // Update system access, we probably have a new system in town.
                    systemToProceedWith.System.OpenStatusInfo = r;
                    CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }

        /// <summary>
        /// Builds the rotating texts for the maintenance wait: 12 opening phrases followed by the
        /// same 14 phrases repeated 50 times, 712 entries in total.
        /// </summary>
        private static IEnumerable<string> GetUpdatingProgressPhrases()
        {
            List<string> phraseList = new List<string> { "Great news!¤", "QuavoZa is in Maintenance mode¤",  "We have improved your system!¤",  "Some things are fixed¤",  "Some things are adjusted¤", "You might even see some new features!¤", "See Release notes for more information¤", "More information at www.quavoza.com¤", "Preparing your system...¤", "Soon you are up and running again¤", "Preparing your system...¤", "Wait a few more minutes¤" };

            for (int i = 0; i < 50; i++)
            {

                phraseList.AddRange(new [] { "Preparing your system...¤", "QuavoZa is worth waiting for!¤", "Preparing your system...¤", "Sorry for the inconvenience¤", "Preparing your system...¤", "It's taking more time than expected¤", "Preparing your system...¤", "Wait for it...¤", "Maybe a busy day online?¤", "Preparing your system...¤", "Still working with it¤", "Preparing your system...¤", "Wait for it...¤", "It's taking more time than expected¤" });
            }
            return phraseList;
        }

        /// <summary>
        /// Creates a new client on each call, addressed from parameters.WideUrl.
        /// </summary>
        private static IOpenWideSystemStatusService GetOpenWideSystemStatusService(IBinaryLink wideSocket, IStartupParameters parameters, IOwnerProcess ownerProcess)
        {
            return new OpenWideSystemStatusServiceClient(wideSocket, WideServiceHelper.GetServicePageUri(parameters.WideUrl), ownerProcess.ClientId);
        }

        /// <summary>
        /// Reads the installed client distribution for the system, then resolves the entry point in
        /// the background from the parameters' services and stores it, so the next pass moves on to
        /// client selection.
        /// </summary>
        private static void ResolveClientEntryPoint(IOwnerProcess ownerProcess, StartupParameters parameters, UserAccess userAccess, IFolderService folderService, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            ShowProgress(ownerProcess, containerForm, "Preparing QuavoZa¤", new[] { "Looking for entry point...¤" });

            // Read on the calling thread before the background work starts, so it describes the
            // files as they are when this step begins.
            var clientMeta = BinaryFileService.GetInstalledDistribution(folderService, userAccess.System.Key, userAccess.System.Text);

            MainThreadCallbackBackgroundAction<IEntryPoint>.Execute(
                () =>
                {
                    return EntryPointResolver.GetEntryPoint(parameters,
                                                            parameters.UserInformation,
                                                            userAccess,
                                                            ownerProcess,
                                                            folderService,
                                                            parameters.GetFileService(),
                                                            parameters.GetOpenWideService(),
                                                            parameters.GetUserService(),
                                                            wideSocket,
                                                            parameters.GetWideEncryptionKeyProvider(),
                                                            parameters.GetTokenProvider(),
                                                            parameters.TranslatorProvider,
                                                            GetOpenWideSystemStatusService(wideSocket, parameters, ownerProcess),
                                                            clientMeta);

                },
                (r) =>
                {
                    parameters.EntryPoint = r;

                    CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }

        /// <summary>
        /// Brings the system's client files up to date in the background, including debug and
        /// integration files when those flags are set.
        /// </summary>
        private static void EnsureFilesOnDisk(IFolderService folderService, UserAccess system, IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            ShowProgress(ownerProcess, containerForm, "{<Updating>} your {<files>}¤", new[] { "Checking {<files>} on disk...¤", "Working on it...¤", "Getting there...¤", "Soon you're up and running...¤" });

            MainThreadCallbackBackgroundAction<EnsureFilesUpToDateResultEnum>.Execute(
                () =>
                {
                    var fileService = parameters.GetFileService();

                    var files = BinaryFileService.EnsureFilesOnDisk(folderService, ownerProcess, fileService, system.System.Key, system.System.Text, parameters.DownloadDebugInfo, parameters.DownloadIntegrationFiles);


                    return files;
                },
                (r) =>
                {
                    // Only success marks the system's files as updated; a retry leaves the mark
                    // unset, so the next pass runs this step again.
                    if (r == EnsureFilesUpToDateResultEnum.Success)
                    {
                        parameters.AddFilesUpdatedComplete(system.System.Key);
                        CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                    }
                    else
                    {
                        var fileInUseHandler = new FileInUseHandler(containerForm);
                        // Any result other than success goes to the file-in-use handler, which
                        // asks whether to retry and is given the window.
                        var queryResult = fileInUseHandler.QueryRetryReplaceFile();

                        if (queryResult)
                        {
                            CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                        }
                        else
                        {
                            // The translated reason is stored in parameters for the
                            // CannotStartPage; without a window, the fixed message becomes an
                            // exception.
                            parameters.CannotStartReason = StartupTranslator.GetText("There is a new version of QuavoZa available but the {<files>} cannot be installed.¤");
                            PromptPageOrThrowException<CannotStartPage>(ownerProcess, parameters, containerForm, wideSocket, "Cannot update files", exceptionTarget);
                        }
                    }
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }

        /// <summary>
        /// Clears the selected system's folder in the background, reporting progress through the
        /// owner process, and then re-runs the chain.
        /// </summary>
        private static void ClearSystemCacheFolder(IFolderService folderService, IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            ShowProgress(ownerProcess, containerForm, "Cleaing up your QuavoZa {<folders>}¤", new[] { "Removing cached {<files>}...¤" });
            MainThreadCallbackBackgroundAction<int>.Execute(
                () =>
                {
                    var begin = DateTime.Now;
                    folderService.ClearSystemFolder(parameters.SystemId, ownerProcess.InitProgressFeedback);
                    // Example: if clearing takes 0.3 s, the loop sleeps about 0.9 s more, so the
                    // step lasts at least 1.2 s.
                    while (begin.Add(SHORTEST_CLEAR_TIME) > DateTime.Now)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    return 0;
                },
                (int r) =>
                {
                    // Resetting the flag is what stops the next pass from clearing the folder
                    // again.
                    parameters.ClearLocalCache = false;
                    CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }

        /// <summary>
        /// Sends the user's acceptance of one terms document and, on success, records it so the
        /// terms check in the chain passes.
        /// </summary>
        private static void AcceptTermsOfService(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, string documentId, Action<Exception> exceptionTarget)
        {
            ShowProgress(ownerProcess, containerForm, "Thanks!¤", new[] { "Registering your acknowledgement...¤" });

            MainThreadCallbackBackgroundAction<TryResult<WideResponseMessage>>.Execute(
                 () =>
                 {
                     var begin = DateTime.Now;
                     var uri = WideServiceHelper.GetServicePageUri(parameters.WideUrl);
                     var userService = parameters.GetUserService();
                     var result = userService.AcceptTermsOfService(documentId, parameters.Language);

                     // The 2 second minimum applies only to a successful acceptance; a failure
                     // returns at once.
                     if (result.Success)
                     {
                         while (begin.Add(SHORTEST_ACCEPT_TIME) > DateTime.Now)
                         {
                             System.Threading.Thread.Sleep(10);
                         }
                     }
                     return result;
                 },
                 (r) =>
                 {
                     if (r.Success)
                     {
                         parameters.AcceptTermsOfServiceDocument(documentId);
                     }
                     else
                     {
                         // Without a window, the service's message goes to message feedback, the
                         // flag is cleared and the chain re-enters; the next pass can then reach
                         // the terms page prompt, which without a window throws "Terms of service
                         // must be accepted". With a window, the message is thrown and the lines
                         // after the throw do not run.
                         if (!ownerProcess.AllowDesktopInteraction)
                         {
                             ownerProcess.InitMessageFeedback.FeedbackMessage(r.Result.Text);
                         }
                         else
                         {
                             throw new Exception(r.Result.Text);
                         }

                         parameters.AcceptTermsOfService = false;
                     }

                     CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                 },
                 (ex) => exceptionTarget(ex),
                 () => { });
        }

        /// <summary>
        /// Loads what the user may start: only the named system when SystemId is set, otherwise the
        /// full list, with ShowAdvancedOptions passed to the service.
        /// </summary>
        private static void LoadSystemAccess(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, Action<Exception> exceptionTarget)
        {
            ShowProgress(ownerProcess, containerForm, "Finding your {systems}¤", new[] { "{<Loading>} {system} list...¤" });

            MainThreadCallbackBackgroundAction<UserAccess[]>.Execute(
                () =>
                {
                    var wideUri = WideServiceHelper.GetServicePageUri(parameters.WideUrl);
                    var userService = parameters.GetUserService();

                    var result = new UserAccess[0];
                    if (!string.IsNullOrWhiteSpace(parameters.SystemId))
                    {
                        var sysResult = userService.GetUserToSystemAccess(parameters.SystemId);
                        // A failed lookup of the named system leaves the empty array, which the
                        // callback treats as no access.
                        if (sysResult.Success)
                        {
                            result = new[] { sysResult.Result };
                        }
                    }
                    else
                    {
                        result = userService.GetAllUserAccess(parameters.ShowAdvancedOptions).ToArray();
                    }
                    return result;
                },
                (list) =>
                {
                    if (list.Any())
                    {
                        parameters.UserAccess = list;
                        // A single entry also fixes SystemId, matching the single-system rule in
                        // the chain.
                        if (list.Count() == 1)
                        {
                            parameters.SystemId = list.First().System.Key;
                        }
                    }
                    else
                    {
                        string errMsg;
                        if (!string.IsNullOrWhiteSpace(parameters.SystemId))
                        {
                            errMsg = "The user \"" + parameters.Username + "\" does not have access to \"" + parameters.SystemId + "\"";
                        }
                        else
                        {
                            errMsg = "The user \"" + parameters.Username + "\" does not have access to any QuavoZa systems";
                        }

                        // Without a window, the message is fed back and the credentials are
                        // cleared before the chain runs again, so the next pass checks the empty
                        // pair against the known combinations. With a window, the message is
                        // thrown and nothing after it runs.
                        if (!ownerProcess.AllowDesktopInteraction)
                        {
                            ownerProcess.InitMessageFeedback.FeedbackMessage(errMsg);
                        }
                        else
                        {
                            throw new Exception(errMsg);
                        }
                        parameters.Username = String.Empty;
                        parameters.Password = String.Empty;
                    }
                    CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget);
                },
                (ex) => exceptionTarget(ex),
                () => { });
        }


        /// <summary>
        /// Shows the caption and phrases in the window when there is one, and passes just the first
        /// phrase to the owner process's progress feedback; with no phrases, no feedback is sent.
        /// </summary>
        private static void ShowProgress(IOwnerProcess ownerProcess, LauncherWindow containerForm, string caption, IEnumerable<string> nicePhrases)
        {
            if (containerForm != null)
            {
                // The AppStarting cursor marks the busy state; the error handler and
                // PromptPageOrThrowException set it back to Default.
                containerForm.Cursor = Cursors.AppStarting;
                containerForm.ShowProgress(caption, nicePhrases);
            }

            if (nicePhrases.Any())
            {
                ownerProcess.InitProgressFeedback.FeedbackProgress(nicePhrases.First());
            }
        }

        /// <summary>
        /// Turns a missing input into a page of type T, or into an exception carrying errormessage
        /// when there is no window, which is how headless launches fail on anything that would need
        /// the user.
        /// </summary>
        private static void PromptPageOrThrowException<T>(IOwnerProcess ownerProcess, StartupParameters parameters, LauncherWindow containerForm, IBinaryLink wideSocket, string errormessage, Action<Exception> exceptionTarget)
        {
            if (containerForm == null)
            {
                throw new Exception(errormessage);
            }
            // T must have a public parameterless constructor and be a Control that implements
            // ILauncherPage and derives from BasePage, or the constructor lookup or one of the
            // casts fails at run time. The page's continue action re-enters the chain and its
            // cancel action exits the owner process.
            var page = (Control)typeof(T).GetConstructor(new Type[] { }).Invoke(new object[] { });

            ((ILauncherPage)page).Init(parameters, () => CollectNextParameterOrStart(ownerProcess, parameters, containerForm, wideSocket, exceptionTarget), () => ownerProcess.Exit(), new OtherActionsCallback(ownerProcess, parameters));
            containerForm.ShowContent(page, ((ILauncherPage)page).PageFormat);
            // Wires the page's accept button to the window's Enter key, as the Form AcceptButton
            // property does.
            containerForm.AcceptButton = ((BasePage)page).AcceptButton;
            containerForm.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Prepares an entry point silently and loads the integration service host from it.
        /// </summary>
        public static IIntegrationHost LoadIntegrationService(IOwnerProcess ownerProcess, IStartupParameters parameters, IBinaryLink  wideSocket)
        {
            // The URL is checked before anything else because every service client in
            // PrepareEntryPointSilent is built from it.
            if (string.IsNullOrWhiteSpace(parameters.WideUrl))
            {
                throw new ArgumentException("No Wide URL can be found in startup parameters");
            }

            var entryPoint = PrepareEntryPointSilent(ownerProcess, parameters, wideSocket);

            // The host id from the parameters selects which service host the entry point loads.
            return entryPoint.LoadServiceHost(parameters.IntegrationServiceHostId);
        }


        /// <summary>
        /// Invokes a robot which simulates usage of QuavoZa. 
        /// </summary>
        public static void InvokeRobot(IOwnerProcess ownerProcess, string sqlConnectionString, string robotKey, IBinaryLink wideSocket)
        {
            // The configuration is built from the two option values, serves as the startup
            // parameters for the silent preparation, and is then passed to the robot.
            SimulatorConfiguration parameters = new SimulatorConfiguration(sqlConnectionString, robotKey);

            var entryPoint = PrepareEntryPointSilent(ownerProcess, parameters, wideSocket);

            entryPoint.ActivateRobot(parameters);
        }

        /// <summary>
        /// Synchronous, UI-free version of the desktop chain: it logs on, checks system access,
        /// waits out maintenance, optionally clears the cache, updates files, loads user
        /// information and translations, and resolves the entry point, throwing on a failed step
        /// instead of prompting.
        /// </summary>
        private static IEntryPoint PrepareEntryPointSilent(IOwnerProcess ownerProcess, IStartupParameters parameters, IBinaryLink wideSocket)
        {
            var uri = WideServiceHelper.GetServicePageUri(parameters.WideUrl);

            var authentication = new WideAuthenticationServiceClient(wideSocket, uri, ownerProcess.ClientId);

            var authResult = authentication.Logon(parameters.Username, parameters.Password);
            if (!authResult.Success)
            {
                throw new Exception("Bad credentials");
            }
            // One provider object serves as both the token provider and the encryption key
            // provider for the user and file clients and for the entry point.
            var integrationTokenProvider = new IntegrationTokenAndEncryptionProvider(authentication, authResult.Result, parameters.Username, parameters.Password);

            var wideUser = new WideUserServiceClient(wideSocket, uri, ownerProcess.ClientId, authResult.Result, integrationTokenProvider);

            var systemAccess = wideUser.GetUserToSystemAccess(parameters.SystemId);
            if (!systemAccess.Success)
            {
                throw new Exception("Providerd user does not have access to system {" + parameters.SystemId + "}");
            }
            var userSystem = systemAccess.Result;

            // Blocks until the system leaves maintenance mode, or throws after the 10 minute
            // deadline; an unpublished or unknown system throws at once.
            ResolveSystemStatus(userSystem, DateTime.Now.Add(WAIT_FOR_SERVICE_TO_LEAVE_MAINTENANCE_MODE), wideSocket, uri, ownerProcess.ClientId);

            var folderService = FolderService.Current;

            var wideFile = new WideFileServiceClient(wideSocket, uri, ownerProcess.ClientId, integrationTokenProvider, integrationTokenProvider);
            var openWideUser = new OpenWideUserServiceClient(wideSocket, uri, ownerProcess.ClientId);

            if (parameters.ClearLocalCache)
            {
                folderService.ClearSystemFolder(parameters.SystemId, ownerProcess.InitProgressFeedback);
            }

            if (!parameters.SkipClientFileUpdate)
            {
                // Integration files are always requested here, unlike the desktop path, which uses
                // the DownloadIntegrationFiles flag.
                BinaryFileService.EnsureFilesOnDisk(folderService, ownerProcess, wideFile, userSystem.System.Key, userSystem.System.Text, parameters.DownloadDebugInfo, true);
            }

            var userInfoResult = wideUser.GetUserInformation(parameters.Language);
            if (!userInfoResult.Success)
            {
                throw new Exception("Could not load user information for {" + parameters.Username + "}");
            }
            var userInfo = userInfoResult.Result;

            // Same provider order as in the desktop chain: live-update phrases cached in the
            // language folder first, then the embedded ones; StartupTranslator is switched to them
            // before the entry point is built.
            var wideDataService = new WideLanguageServiceClient(wideSocket, WideServiceHelper.GetServicePageUri(parameters.WideUrl), ownerProcess.ClientId);

            var providerList = LiveUpdatePhrasesFailSafe.GetLiveUpdatePhraseProviders(wideDataService, folderService.GetLanguageCacheFolder())
                .Concat(LanguageResourceHelper.GetEmbeddedPhraseProviders());

            var transList = new TranslatorProvider(providerList);
            StartupTranslator.SetProvider(transList);
            var clientFileDistribution =  BinaryFileService.GetInstalledDistribution(folderService, userSystem.System.Key, userSystem.System.Text);

            var entryPoint = EntryPointResolver.GetEntryPoint(parameters, userInfo, userSystem, ownerProcess, folderService, wideFile, openWideUser, wideUser, wideSocket, integrationTokenProvider, integrationTokenProvider, transList, GetOpenWideSystemStatusService(wideSocket, parameters, ownerProcess), clientFileDistribution);

            return entryPoint;
        }

        /// <summary>
        /// Recursive wait: while the stored status is MaintenanceMode, it sleeps 5 seconds, fetches
        /// a fresh status in English, stores it and calls itself with the same deadline, so the
        /// recursion depth grows by one per poll.
        /// </summary>
        private static void ResolveSystemStatus(UserAccess userAccess, DateTime timeout, IBinaryLink link, Uri uri, Guid clientId)
        {
            switch (userAccess.System.OpenStatusInfo.SystemStatus)
            {
                // Every status other than the three listed, including UnknownStatus and Online, is
                // accepted without waiting.
                default:
                    return;
                case (SystemOnlineStatusEnum.MaintenanceMode):
                    {
                        // The deadline is tested before sleeping, so the last poll may happen up
                        // to one interval after it.
                        if (DateTime.Now > timeout)
                        {
                            throw new Exception("System is in MaintenanceMode and I do not feel like waiting anymore...");
                        }
                        System.Threading.Thread.Sleep(SYSTEM_STATUS_POLLING_INTERVAL);
                        var openSystemStatusService = new OpenWideSystemStatusServiceClient(link, uri, clientId);

                        userAccess.System.OpenStatusInfo = openSystemStatusService.GetSystemStatus(userAccess.System.Key, LanguageEnum.English);
                        ResolveSystemStatus(userAccess, timeout, link, uri, clientId);

                        return;
                    }
                case (SystemOnlineStatusEnum.NotPublished):
                case (SystemOnlineStatusEnum.UnknownSystem):
                    throw new Exception("The system \"" + userAccess.System.Text + "\" (" + userAccess.System.Key + ") is not known to be published");
            }
        }
    }
}
