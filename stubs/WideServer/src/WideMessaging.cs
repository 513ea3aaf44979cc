// Stand-in for the Wide server's message relay on the older binary socket link: the library's
// WideServiceHandler answers through BinaryServer.HandleIncomming (service.aspx), with users and
// systems from the data file and the messages kept in memory for as long as the server runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using QuavoZa.Communication;
using QuavoZa.Communication.Logging;
using QuavoZa.Communication.Net;

#pragma warning disable 612, 618
namespace QuavoZa.WideServer
{
    /// <summary>
    /// The users and systems that messages are addressed to and sent from. Only the members that
    /// the library's message relay calls are answered.
    /// </summary>
    public class WideUserHandler : IUserHandler
    {
        private readonly string _dataFile;

        public WideUserHandler(string dataFile)
        {
            _dataFile = dataFile;
        }

        private WideData Data
        {
            get { return WideData.Load(_dataFile); }
        }

        /// <summary>
        /// The data file is read at every call, so there is nothing to look for.
        /// </summary>
        public void LookForDataChanges(double maximumIntervalMilliseconds)
        {
        }

        public Guid GetGlobalUserID(int systemUserID, string systemKey)
        {
            var data = Data;
            var access = data.Access.First(x => string.Equals(x.SystemKey, systemKey, StringComparison.OrdinalIgnoreCase) && x.SystemUserNumber == systemUserID);
            return data.FindUser(access.Username).GlobalId;
        }

        public Guid[] GetGlobalUserIDsByRole(string systemKey, WideAccountRoleEnum selectRole, bool returnAllUsersIfRoleIsMissing)
        {
            var data = Data;
            var users = data.Access.Where(x => string.Equals(x.SystemKey, systemKey, StringComparison.OrdinalIgnoreCase)).ToArray();
            var inRole = users.Where(x => x.Roles.Contains(selectRole)).ToArray();
            return (inRole.Any() || !returnAllUsersIfRoleIsMissing ? inRole : users).Select(x => data.FindUser(x.Username).GlobalId).ToArray();
        }

        public Guid GetGlobalSystemID(string systemKey)
        {
            return Data.FindSystem(systemKey).GlobalId;
        }

        public void GetSystemInformation(Guid systemID, out string authentificationKey)
        {
            authentificationKey = Data.Systems.First(x => x.GlobalId == systemID).AuthenticationKey;
        }

        /// <summary>
        /// A user's messages are encrypted with the hash of its password.
        /// </summary>
        public void GetUserInformation(Guid userID, out Guid encryptionKey, out LanguageEnum language, out DateTime licenseExpiryDate, out bool isLimitedUser)
        {
            var user = Data.Users.First(x => x.GlobalId == userID);
            encryptionKey = Encryption.GetPasswordHash(user.Password);
            language = user.Language;
            licenseExpiryDate = DateTime.MaxValue;
            isLimitedUser = user.Limited;
        }

        /// <summary>
        /// Users and systems both send and receive messages.
        /// </summary>
        public MessageTransportPreferences GetMessageTransportPreferences(Guid selectAccountID)
        {
            var data = Data;
            var user = data.Users.FirstOrDefault(x => x.GlobalId == selectAccountID);
            if (user != null)
            {
                return new MessageTransportPreferences { AccountID = selectAccountID, EmailAddress = user.Email ?? user.Username, RealName = user.FirstName + " " + user.LastName };
            }
            var system = data.Systems.First(x => x.GlobalId == selectAccountID);
            return new MessageTransportPreferences { AccountID = selectAccountID, EmailAddress = system.Email, RealName = system.Text };
        }

        public bool IsKnownUser(string userName) { throw new NotSupportedException(); }
        public Guid GetPasswordHash(string userName) { throw new NotSupportedException(); }
        public Guid GetGlobalUserID(string userName) { throw new NotSupportedException(); }
        public string GetUserName(Guid globalUserID) { throw new NotSupportedException(); }
        public bool Invite(int[] selectSystemUserIDs, string[] selectUserNames, bool selectLimitToBusiness, string[] selectFirstNames, string[] selectLastNames, LanguageEnum[] selectDefaultLanguages, Guid selectInvitorGlobalID, string selectSystemKey, out Message[] messages, out string errorMessage, out bool[] usersExists) { throw new NotSupportedException(); }
        public bool UnInvite(int[] selectSystemUserIDs, Guid selectUnInvitorGlobalID, string selectSystemKey, out Message[] messages, out string errorMessage, out bool[] usersExists) { throw new NotSupportedException(); }
        public string GetUserLogonMessage(Guid userID) { throw new NotSupportedException(); }
        public string[] GetSystemKeysForUser(Guid userID) { throw new NotSupportedException(); }
        public string GetLogConfigForUser(Guid userID) { throw new NotSupportedException(); }
        public void LoadSystemAccessForUser(Guid selectUserID, List<Guid> systemIds, List<int> SystemUserIDs, List<SystemAccessPermissionEnum[]> userPermissions, bool includeAllSystemsForSuperDuperUsers, out bool agreementAccepted) { throw new NotSupportedException(); }
        public WideTerminal.ResetPasswordResponse ResetPassword(string userName, string machineName, string windowsUserName, string windowsDomain) { throw new NotSupportedException(); }
        public bool ValidateLimitedUserName(string systemKey, string userName, out string msg, out bool userExists) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The messages waiting to be sent, and those sent or not: a message leaves the stack when it
    /// is handed to the gateway and is marked when the gateway reports on it.
    /// </summary>
    public class WideMessageHandler : IMessageHandler
    {
        public enum MessageStateEnum
        {
            Waiting,
            Sending,
            Sent,
            NotSent
        }

        private readonly List<KeyValuePair<Message, MessageStateEnum>> messages = new List<KeyValuePair<Message, MessageStateEnum>>();

        public void AddMessage(Message[] selectMessage)
        {
            lock (messages)
            {
                messages.AddRange(selectMessage.Select(x => new KeyValuePair<Message, MessageStateEnum>(x, MessageStateEnum.Waiting)));
            }
        }

        public Message[] GetMessagesInStack(int selectMaxCount)
        {
            lock (messages)
            {
                var waiting = messages.Where(x => x.Value == MessageStateEnum.Waiting).Take(selectMaxCount).Select(x => x.Key).ToArray();
                SetState(waiting.Select(x => x.ID), MessageStateEnum.Sending);
                return waiting;
            }
        }

        public void SetMessagesSentOk(Guid[] selectMessageIDs)
        {
            SetState(selectMessageIDs, MessageStateEnum.Sent);
        }

        public void SetMessagesNotSent(Guid[] selectMessageIDs)
        {
            SetState(selectMessageIDs, MessageStateEnum.NotSent);
        }

        private void SetState(IEnumerable<Guid> ids, MessageStateEnum state)
        {
            lock (messages)
            {
                foreach (var id in ids.ToArray())
                {
                    var index = messages.FindIndex(x => x.Key.ID == id);
                    messages[index] = new KeyValuePair<Message, MessageStateEnum>(messages[index].Key, state);
                }
            }
        }

        public KeyValuePair<Message, MessageStateEnum>[] GetMessages()
        {
            lock (messages)
            {
                return messages.ToArray();
            }
        }
    }

    /// <summary>
    /// service.aspx: the binary socket link, answered by the library's WideServiceHandler. A GET
    /// lists the messages that the server holds and their states.
    /// </summary>
    public class MessageServiceHandler : IHttpHandler, IExceptionHandler
    {
        private static readonly IQuavoZaLogger logger = QuavoZaLogManager.GetLogger(typeof(MessageServiceHandler));
        public static readonly WideMessageHandler Messages = new WideMessageHandler();

        public bool IsReusable
        {
            get { return true; }
        }

        public static WideServiceHandler CreateServiceHandler(string dataFile, IExceptionHandler exceptionHandler)
        {
            var keys = WideData.Load(dataFile).GatewayKeys;
            var pool = new EncryptionPool(keys.Select(x => x.KeyIndex).ToArray(), keys.Select(x => x.Key).ToArray(), EncryptionAlgorithmEnum.Rijndael_128);
            return new WideServiceHandler(new WideUserHandler(dataFile), Messages, pool, exceptionHandler);
        }

        public void ProcessRequest(HttpContext context)
        {
            if (context.Request.RequestType.Equals("get", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.ContentType = "text/plain";
                foreach (var message in Messages.GetMessages())
                {
                    context.Response.Write(message.Value + "\t" + message.Key.ID + "\t" + message.Key.Subject + "\n");
                }
                return;
            }
            var handler = CreateServiceHandler(WideApplication.DataFile, this);
            BinaryServer.HandleIncomming(context.Request, handler, handler, handler, context.Response, context);
        }

        public void HandleException(Exception ex)
        {
            logger.Error($"Message service", ex);
        }
    }
}
