/*
 * Runs the modal login sequence for one system and returns an AccessToSystemResult.
 * VerifyAccessToSystem builds a fresh instance. That instance creates the service clients, starts
 * a background fetch of launcher metadata, and shows a LauncherWindow whose activation callback
 * calls ShowNextDialog. ShowNextDialog is a state machine driven by the shared result object: each
 * step fills one part (authentication, user info, system access, terms of service) and calls
 * itself again until the window closes. The login page calls back into TryLogin, TryLoginSso,
 * ForgotPassword and Message through this object.
 */
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Async;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup.Bumblebee.UI;
using QuavoZa.Startup.Bumblebee.UI.Pages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace  QuavoZa.Startup
{
    public class VerifySystemAccessService: ILoginPageSSOParameters, ILoginPageParameters
    {
        private Action<string> _showMessage;
        private Func<string, FeedbackAnswerEnum> _ask;
        private IWideAuthenticationService authenticationService;
        private string _systemId;
        private LauncherWindow container;
        private IBinaryLink _wideLink;
        /// <summary>
        /// Returns a new object on each read, so assigning it discards any user info or access
        /// already gathered. A null AuthenticationResult marks failure and sends ShowNextDialog
        /// back to the login page.
        /// </summary>
        private static AccessToSystemResult FailResult
        {
            get { return new AccessToSystemResult { AuthenticationResult = null }; }
        }

        public IOpenWideUserService OpenWideUserService { get; private set; }
        public Uri WideUrl { get; private set; }
        private Guid _clientId;

        private AccessToSystemResult result = FailResult;
        /// <summary>
        /// Private, so each verification goes through VerifyAccessToSystem with its own state.
        /// </summary>
        private VerifySystemAccessService() { }
        public static AccessToSystemResult VerifyAccessToSystem(IWin32Window ownerForm, string defaultUsername, IBinaryLink wideLink, Uri wideUri, IEnumerable<string> suggestedUsernames, string systemId, Guid clientId, Action<string> showMessage, Func<string, FeedbackAnswerEnum> askQuestion)
        {
            var o = new VerifySystemAccessService();
            return o.verifyAccessToSystem(ownerForm, defaultUsername, wideLink, wideUri, suggestedUsernames, systemId, clientId, showMessage, askQuestion);
        }
        public AccessToSystemResult verifyAccessToSystem(IWin32Window ownerForm, string defaultUsername, IBinaryLink wideLink, Uri wideUri, IEnumerable<string> suggestedUsernames, string systemId, Guid clientId, Action<string> showMessage, Func<string, FeedbackAnswerEnum> askQuestion)
        {
            _wideLink = wideLink;
            WideUrl = wideUri;
            _clientId = clientId;
            _systemId = systemId;
            _ask = askQuestion;

            // All three clients share the link, address and client id given by the caller.
            authenticationService = new WideAuthenticationServiceClient(wideLink, wideUri, clientId);
            var launcherDataProvider = new LauncherMetaDataProviderClient(wideLink, wideUri, clientId);
            OpenWideUserService = new OpenWideUserServiceClient(wideLink, wideUri, clientId);

            _showMessage = showMessage;

            // Metadata is stored only when the fetch succeeds. The exception and final handlers
            // are empty, so a failed fetch leaves LauncherMetaData null and login carries on.
            MainThreadCallbackBackgroundAction<TryResult<LauncherMetaData>>.Execute(() => launcherDataProvider.GetInitialLauncherData(StartupTranslator.Language, CultureInfo.CurrentCulture.LCID, Environment.MachineName, Environment.UserName, Environment.UserDomainName), x =>
            {
                if (x.Success)
                    LauncherMetaData = x.Result;
            }, ex => { }, () => { });

            Username = defaultUsername;
            DefaultUserNames = suggestedUsernames.ToArray();

            container = new LauncherWindow();
            container.StartPosition = FormStartPosition.CenterParent;
            container.RegisterActivationCallback(() => ShowNextDialog());
            // Blocks until one of the steps closes the window; result then holds whatever those
            // steps left in it.
            container.ShowDialog(ownerForm);
            container.Dispose();
            return result;

        }
        private void ShowNextDialog()
        {
            // Each branch checks the next missing part of result in order, so re-entering after
            // any change resumes at the right step.
            if (result.AuthenticationResult == null) //Logon
            {
                var page = new LoginPage();
                // The page calls ShowNextDialog after a login sets AuthenticationResult, and
                // closes the window on cancel.
                page.Init(this, () => ShowNextDialog(), () => container.Close());
                container.ShowContent(page, LauncherPageFormatEnum.WithLogotype);
                // Enter in the window then triggers the page's login button.
                container.AcceptButton = page.AcceptButton;
            }
            else if (userInfoLoadFail) //Failed to load user info
            {
                // Reached only after a failed user-info load; result is reset so the caller sees
                // failure.
                _showMessage(StartupTranslator.GetText("{<User>} information could not be {<loaded>}¤"));
                result = FailResult;
                container.Close();
            }
            else // Load user info
            {
                var userService = new WideUserServiceClient(_wideLink, WideUrl, _clientId, result.AuthenticationResult, result);
                if (result.UserInfo == null)
                {
                    // After a load failure the flag is set and the next step shows the failure
                    // message.
                    container.ShowProgress("Getting to know you¤", new string[] { "{<Loading>} {<user>} information...¤" });

                    MainThreadCallbackBackgroundAction<TryResult<UserInfo>>.Execute(() => userService.GetUserInformation(StartupTranslator.Language), userinfoResult =>
                    {
                        if (userinfoResult.Success)
                        {
                            // Storing UserInfo before re-entering moves the sequence on to the
                            // access check.
                            result.UserInfo = userinfoResult.Result;
                            ShowNextDialog();
                        }
                        else
                        {
                            userInfoLoadFail = true;
                            ShowNextDialog();
                        }
                    }, ex => { userInfoLoadFail = true; ShowNextDialog(); }, () => { });
                }

                // Access to system
                else if (result.UserAccess == null)
                {
                    // Runs synchronously on the calling thread, unlike the user-info load.
                    var accessResult = userService.GetUserToSystemAccess(_systemId);
                    if (!accessResult.Success)
                    {
                        _showMessage(StartupTranslator.GetText("You do not have access to this system!¤"));
                        // Resetting result clears AuthenticationResult, so the re-entry below
                        // shows the login page again instead of closing.
                        result = FailResult;
                        ShowNextDialog();
                        return;
                    }
                    result.UserAccess = accessResult.Result;
                    ShowNextDialog();
                }

                // Term of services
                else if (!result.TermsOfServiceAccepted)
                {
                    // Without a pending document the terms count as accepted and no page is shown.
                    var tsDocument = result.UserAccess.PendingTermsOfServiceAccept;
                    if (tsDocument != null)
                    {
                        var form = new AcceptTermsOfServicePage();
                        form.Init(tsDocument,
                            () =>
                            {
                                // Sends the acceptance with the user's language, marks it on
                                // result, and re-enters; the final branch then closes the window.
                                userService.AcceptTermsOfService(tsDocument.DocumentId, result.UserInfo.Language);
                                result.TermsOfServiceAccepted = true;
                                ShowNextDialog();
                            },
                            () =>
                            {
                                // Declining fails the whole verification.
                                result = FailResult;
                                container.Close();
                            });
                        container.ShowContent(form, LauncherPageFormatEnum.WithLogotype);
                    }
                    else
                    {
                        result.TermsOfServiceAccepted = true;
                        ShowNextDialog();
                    }
                }
                else
                {
                    // Every step is done: closing ends ShowDialog and returns the filled result.
                    container.Close();
                }
            }
        }

        public void ForgotPassword(string username)
        {
            // A reset is offered only when the username is an e-mail address; anyone else gets an
            // explanation instead.
            if (!OtherActionsCallback.IsValidEmail(username))
            {
                _showMessage(StartupTranslator.GetText("\"[ARG1]\" is not a valid e-mail address. If your {<username>} is not an e-mail address, only an {Business Administrator} can change your {<password>}.¤", username));
            }
            else
            {
                var question = StartupTranslator.GetText("Forgot your {<password>}? Press \"Yes\" and QuavoZa will send an e-mail to \"[ARG1]\"' with instructions on how to reset the {<password>}.¤", username) + Environment.NewLine + Environment.NewLine + StartupTranslator.GetText("Do you want to reset your {<password>}?¤");
                var doItAnswer = _ask(question);
                // Only a Yes answer sends the request, and the server's reply text is shown only
                // when present and non-empty.
                if (doItAnswer == FeedbackAnswerEnum.Yes)
                {
                    var res = OpenWideUserService.ForgotPassword(username, Environment.MachineName, Environment.UserName, Environment.UserDomainName);
                    if (res.Result != null)
                    {
                        if (res.Result.Text != "")
                        {
                            _showMessage(res.Result.Text);
                        }
                    }
                }
            }
        }
        public string Username { get; private set; }
        public IEnumerable<string> DefaultUserNames { get; private set; }
        public bool ShowAdvancedOptions { get; set; }

        /// <summary>
        /// Always false, whatever ShowAdvancedOptions is set to.
        /// </summary>
        public bool EnableAdvancedOptions { get { return false; } }
        public LauncherMetaData LauncherMetaData { get; private set; }

        bool userInfoLoadFail;
        public string Password { get; private set; }
        /// <summary>
        /// Server message text goes through the translator before it is shown.
        /// </summary>
        public void Message(WideResponseMessage msg)
        {
            _showMessage(StartupTranslator.GetText(msg.Text));
        }

        public TryResult<WideResponseMessage> TryLogin(string username, string password)
        {
            try
            {
                // Username and Password are stored whether or not the logon succeeds.
                var res = authenticationService.Logon(username, password);
                Username = username;
                Password = password;
                if (res.Success)
                {
                    result.AuthenticationResult = res.Result;
                    return new TryResult<WideResponseMessage>(new WideResponseMessage(), true);
                }
                else
                {
                    // Keeping this null holds ShowNextDialog on the login step.
                    result.AuthenticationResult = null;

                    // An account problem reported by this check replaces the generic
                    // wrong-password message. If the check succeeds, the generic message at the
                    // end is returned.
                    var statusResult = OpenWideUserService.CheckAccountStatus(username);
                    if (!statusResult.Success)
                    {
                        return statusResult;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either call come back as a failed result carrying the exception
                // text, not as a throw.
                return new TryResult<WideResponseMessage>(new WideResponseMessage { Text = ex.Message }, false);
            }
            return new TryResult<WideResponseMessage>(new WideResponseMessage { Text = StartupTranslator.GetText("That does not seem to be the correct {<password>} for this {<user>}. Try again!¤") }, false);
        }

        public void TryLoginSso(AuthenticationResult res, string username)
        {
            // Makes no server call: storing the result lets the next ShowNextDialog skip the login
            // step. Password holds the EncryptionKey text instead of a typed password.
            result.AuthenticationResult = res;
            Username = username;
            Password = res.EncryptionKey.ToString();
        }
    }
}
