/*
 * Serves binary socket requests for the message service. Each request is typed by its header and
 * routed to a handler that selects a decryption key, parses the packet, updates messages through
 * the injected handlers and returns a reply. Download and completion requests take their key from
 * the encryption pool via the clear key index. Send requests use a per-user or per-system key from
 * the static caches. The class also reports a fixed online state and forwards exceptions to the
 * injected exception handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication
{
    public class WideServiceHandler : IBinarySocketRequestHandler, IServiceQualityAndStateHandler, IExceptionHandler
    {
        private IUserHandler userHandler = null;
        private IMessageHandler messageHandler = null;
        private IEncryptionPool encryptionPool = null;
        private IExceptionHandler exceptionHandler = null;


        public WideServiceHandler(IUserHandler selectUserHandler, IMessageHandler selectMessageHandler, IEncryptionPool selectEncryptionPool, IExceptionHandler selectExceptionHandler)
        {
            userHandler = selectUserHandler;
            messageHandler = selectMessageHandler;
            encryptionPool = selectEncryptionPool;
            exceptionHandler = selectExceptionHandler;
        }

        /// <summary>
        /// Parses in two steps: the clear key index picks the pool key, which then decrypts the
        /// requested maximum count. The response bundles the messages with the transport
        /// preferences of every distinct sender and recipient.
        /// </summary>
        private byte[] handleMessageDownloadRequest(byte[] requestData)
        {
            int keyIndex;
            WideCommunicationPacking.MessageDownloadRequest(requestData, out keyIndex);

            var encryption = encryptionPool.GetEncryption(keyIndex);

            int maxMessageCount;
            WideCommunicationPacking.MessageDownloadRequest(requestData, encryption, out maxMessageCount);

            var messages = messageHandler.GetMessagesInStack(maxMessageCount);
            // Keyed by user ID, so a user appearing in several messages, or as both From and To,
            // is looked up only once.
            Dictionary<Guid, MessageTransportPreferences> messageTransportPreferencesDictionary = new Dictionary<Guid, MessageTransportPreferences>();
            foreach (var message in messages)
            {
                if (!messageTransportPreferencesDictionary.ContainsKey(message.From))
                {
                    messageTransportPreferencesDictionary.Add(message.From, userHandler.GetMessageTransportPreferences(message.From));
                }
                if (!messageTransportPreferencesDictionary.ContainsKey(message.To))
                {
                    messageTransportPreferencesDictionary.Add(message.To, userHandler.GetMessageTransportPreferences(message.To));
                }
            }
            // The array follows dictionary enumeration order rather than message order, so its
            // positions don't line up with the messages.
            var messageTransportPreferences = new MessageTransportPreferences[messageTransportPreferencesDictionary.Count];
            int indx = 0;
            foreach (var mtp in messageTransportPreferencesDictionary.Values)
            {
                messageTransportPreferences[indx] = mtp;
                indx++;
            }

            byte[] retData;
            // Encrypted with the same pool key the request used.
            WideCommunicationPacking.MessageDownloadResponse(out retData, messages, messageTransportPreferences, encryption);

            return retData;
        }

        /// <summary>
        /// A non-empty sender ID selects that user's cached key, while Guid.Empty means a system
        /// sender identified by the clear system key.
        /// </summary>
        private byte[] handleSendMessageRequest(byte[] requestData)
        {
            Guid sendingGlobalUserID;
            string systemKey;
            WideCommunicationPacking.SendMessageRequest(requestData, out sendingGlobalUserID, out systemKey);

            Encryption encryption;
            if (sendingGlobalUserID != Guid.Empty)
            {
                encryption = UserEncryptionStorage.GetEncryptionForUser(userHandler, sendingGlobalUserID);
            }
            else
            {
                encryption = SystemEncryptionStorage.GetEncryptionForSystem(userHandler, systemKey);
            }

            Message message;
            byte[] messageAddresserData;
            WideCommunicationPacking.SendMessageRequest(requestData, encryption, out message, out messageAddresserData);

            // The address data decides the recipients. Role stores one copy per user found for the
            // role and topic, so two users give two messages that differ only in To, and a role
            // with no users stores an empty array. The other two modes set To on the single
            // message.
            var mam = MessageAddressPacking.GetAddressingMode(messageAddresserData);
            switch (mam)
            {
                case MessageAddressingEnum.Role:
                    //forward the message to all users of one role
                    WideAccountRoleEnum role;
                    string roleTopic;
                    MessageAddressPacking.GetRole(messageAddresserData, out role, out roleTopic);
                    var lstMsg = new List<Message>();
                    var targetGlobalUserIDs = userHandler.GetGlobalUserIDsByRole(roleTopic, role, true);
                    foreach (var globalUserID in targetGlobalUserIDs)
                    {
                        var msgToCopy = message.Copy();
                        msgToCopy.To = globalUserID;
                        lstMsg.Add(msgToCopy);
                    }
                    messageHandler.AddMessage(lstMsg.ToArray());
                    break;
                case MessageAddressingEnum.SystemUserAndKey:
                    //forward the message to only one specific user
                    int localUserID;
                    string systemKeyOfSelectedUser;
                    MessageAddressPacking.GetUserSystemAddress(messageAddresserData, out localUserID, out systemKeyOfSelectedUser);

                    // The local user ID is resolved to a global ID within the given system key.
                    message.To = userHandler.GetGlobalUserID(localUserID, systemKeyOfSelectedUser);
                    messageHandler.AddMessage(new Message[] { message });
                    break;
                case MessageAddressingEnum.GlobalUserID:
                    message.To = MessageAddressPacking.GetGlobalUserID(messageAddresserData);
                    messageHandler.AddMessage(new Message[] { message });
                    break;
            }

            // The reply is the byte 1 for every send that parses, including one whose addressing
            // mode matches no case and stores nothing.
            return new byte[] { (Byte)1 };
        }

        /// <summary>
        /// Uses the same key selection as the download request; the sent IDs are marked first, then
        /// the not-sent ones.
        /// </summary>
        private byte[] handleMessageHandleCompleteRequest(byte[] requestData)
        {
            int keyIndex;
            WideCommunicationPacking.MessageHandleCompleteRequest(requestData, out keyIndex);

            var encryption = encryptionPool.GetEncryption(keyIndex);

            Guid[] sentMessages, notSentMessages;
            WideCommunicationPacking.MessageHandleCompleteRequest(requestData, out sentMessages, out notSentMessages, encryption);

            messageHandler.SetMessagesSentOk(sentMessages);

            messageHandler.SetMessagesNotSent(notSentMessages);

            // Replies with the two counts as bytes. The cast keeps only the low 8 bits in an
            // unchecked context, so 300 IDs are reported as 44.
            return new byte[] { (Byte)sentMessages.Length, (Byte)notSentMessages.Length };
        }

        /// <summary>
        /// The entry point for every request. userHandler.LookForDataChanges(3000) runs before any
        /// parsing, and a wrong protocol version throws from GetPackageType.
        /// </summary>
        public byte[] ReplyToBinaryCall(byte[] requestData)
        {
            userHandler.LookForDataChanges(3000);

            var pt = WideCommunicationPacking.GetPackageType(requestData);

            switch (pt)
            {
                case WideCommunicationPacking.PackageTypeEnum.MessageDownloadRequest:
                    return handleMessageDownloadRequest(requestData);
                case WideCommunicationPacking.PackageTypeEnum.MessageHandleCompleteRequest:
                    return handleMessageHandleCompleteRequest(requestData);
                case WideCommunicationPacking.PackageTypeEnum.SendMessageRequest:
                    return handleSendMessageRequest(requestData);
                default:
                    // Known enum values without a handler here, such as the response types, also
                    // end up in this branch.
                    throw new ArgumentException("Unknown package type {" + pt.ToString() + "}");
            }
        }

        public ServiceStateEnum GetServiceState()
        {
            // Always reports Online, and the description is always empty.
            return ServiceStateEnum.Online;
        }

        public string GetServiceStateDescription()
        {
            return string.Empty;
        }

        public void HandleException(Exception ex)
        {
            exceptionHandler.HandleException(ex);
        }

        private const int SLEEP_DELAY_ON_LOGIN_FAIL = 500;

        private static Dictionary<string,object> usersInLoginRequest = new Dictionary<string, object>();
    }
}
