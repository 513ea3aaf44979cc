/*
 * Carries out what the launcher's pages request, using the owner process for user feedback and
 * StartupParameters for services and the signed-in user's state. A password or SSO sign-in stores
 * the username, password and authentication result in the shared parameters and records the pair
 * as known, so later steps read the user from there. ForgotPassword first checks that the username
 * is an e-mail address, then asks for confirmation, and only then calls the open Wide service. The
 * service properties ask the parameters on each get rather than holding the service themselves.
 */
using System;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    /// <summary>
    /// What the launcher's pages may ask of the launcher: sign in, reset a password, show a
    /// message, reach the Wide services, or leave.
    /// </summary>
    public class OtherActionsCallback : IOtherActionsCallback
    {
        private IOwnerProcess _ownerProcess;
        private StartupParameters _parameters;

        public OtherActionsCallback(IOwnerProcess ownerProcess, StartupParameters parameters)
        {
            _ownerProcess = ownerProcess;
            _parameters = parameters;
        }

        /// <summary>
        /// True when the text is one plain e-mail address.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            // MailAddress throws ArgumentException rather than FormatException on null or empty
            // text, so the catch below would not cover it and this check has to come first.
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            try
            {
                return new System.Net.Mail.MailAddress(email).Address == email.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public void ForgotPassword(string username)
        {
            var feedback = _ownerProcess.InitMessageFeedback;
            // The username doubles as the e-mail target, so a username that is not an address gets
            // an explanation and no request is sent.
            if (!IsValidEmail(username))
            {
                feedback.FeedbackMessage(StartupTranslator.GetText("\"[ARG1]\" is not a valid e-mail address. If your {<username>} is not an e-mail address, only an {Business Administrator} can change your {<password>}.¤", username));
                return;
            }
            var question = StartupTranslator.GetText("Forgot your {<password>}? Press \"Yes\" and QuavoZa will send an e-mail to \"[ARG1]\"' with instructions on how to reset the {<password>}.¤", username) + Environment.NewLine + Environment.NewLine + StartupTranslator.GetText("Do you want to reset your {<password>}?¤");
            if (feedback.FeedbackQuestion(question) == FeedbackAnswerEnum.Yes)
            {
                var res = _parameters.GetOpenWideService().ForgotPassword(username, Environment.MachineName, Environment.UserName, Environment.UserDomainName);
                // The server's text is shown only when it returns one; a missing or empty result
                // shows nothing.
                if (res.Result != null && !string.IsNullOrEmpty(res.Result.Text))
                {
                    feedback.FeedbackMessage(res.Result.Text);
                }
            }
        }

        /// <summary>
        /// A successful logon becomes the launcher's user; a failed one answers with the account
        /// status when the server has one to give, else with the wrong-password text.
        /// </summary>
        public TryResult<WideResponseMessage> TryLogin(string username, string password)
        {
            var res = _parameters.GetAuthenticationService().Logon(username, password);
            if (res.Success)
            {
                SetUser(username, password, res);
                return new TryResult<WideResponseMessage>(new WideResponseMessage(), true);
            }

            // After a failed logon the account status is requested. A failed status call that
            // still carries a message is passed back unchanged. A successful status call, or one
            // with no result, falls through to the generic wrong-password text.
            var statusResult = _parameters.GetOpenWideService().CheckAccountStatus(username);
            if (!statusResult.Success && statusResult.Result != null)
            {
                return statusResult;
            }
            return new TryResult<WideResponseMessage>(new WideResponseMessage { Text = StartupTranslator.GetText("That does not seem to be the correct {<password>} for this {<user>}. Try again!¤") }, false);
        }

        public TryResult<WideResponseMessage> TryLoginSso(AuthenticationResult res, string username)
        {
            // With no typed password, the SSO result's encryption key, as a string, is stored as
            // the password and in the known combinations.
            SetUser(username, res.EncryptionKey.ToString(), new TryResult<AuthenticationResult>(res, true));
            return new TryResult<WideResponseMessage>(new WideResponseMessage(), true);
        }

        /// <summary>
        /// All four updates go to the same StartupParameters instance that the services are taken
        /// from.
        /// </summary>
        private void SetUser(string username, string password, TryResult<AuthenticationResult> result)
        {
            _parameters.Username = username;
            _parameters.Password = password;
            _parameters.SetAuthenticationResult(result);
            _parameters.AddKnownUsernamePasswordCombination(username, password);
        }

        public void Message(WideResponseMessage msg)
        {
            // The text goes through the translator before display, unlike the server text in
            // ForgotPassword, which is shown as received.
            _ownerProcess.InitMessageFeedback.FeedbackMessage(StartupTranslator.GetText(msg.Text));
        }

        public IWideUserService WideUserService
        {
            get { return _parameters.GetUserService(); }
        }

        public IWideLanguageService LanguageService
        {
            get { return _parameters.GetLanguageService(); }
        }

        public void Exit()
        {
            _ownerProcess.Exit();
        }
    }
}
