using System;
using System.Collections.Generic;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication {
  /// <summary>
  /// Downloads messages from the wide server, sends them as e-mail and reports them as handled
  /// </summary>
  public class MessageGateway {
    public MessageGateway(Uri[] selectWideUris, Guid selectEncryptionKey, int selectKeyIndex, IEmailService selectEmailService, int selectMaxMessageBatchSize, IFeedback selectFeedback) {
      // A batch size of zero or below is raised to 1, so every download asks for at least one
      // message.
      batchSize = Math.Max(selectMaxMessageBatchSize, 1);
      webSocket = new BinaryClient(selectWideUris, BinaryClient.GetKnownProtocolTypes(), BinaryClient.DEFAULT_INIT_TIME_OUT);
      encryptor = new Encryption(EncryptionAlgorithmEnum.Rijndael_128, selectEncryptionKey);
      keyIndex = selectKeyIndex;
      emailService = selectEmailService;
      feedback = selectFeedback;
    }

    /// <summary>
    /// Without argument is actually obsolete and the handle has to be able to handle several.
    /// it's just used for some single-testing.
    /// </summary>
    /// <returns>Number of messages handled</returns>
    public int HandleMessages() {
      // Passes null for both feedback targets; the shown handling code checks both for null before
      // using them.
      return HandleMessages(null, null);
    }

    /// <summary>
    /// Gets, sends and marks message(s) as sent for my account ID
    /// </summary>
    /// <param name="selectFeedback">Can be null</param>
    /// <returns>Number of messages handled</returns>
    [Obsolete]
    public int HandleMessages(IFeedback selectFeedback) {
      return HandleMessages(selectFeedback, null);
    }

    /// <summary>
    /// Gets, sends and marks message(s) as sent for my account ID
    /// </summary>
    /// <param name="selectFeedback">Can be null</param>
    /// <param name="selectExceptionFeedback">Can be null</param>
    /// <returns>Number of messages handled</returns>
    public int HandleMessages(IFeedback selectFeedback, IExceptionFeedback selectExceptionFeedback) {
      // When the connection test fails, nothing is downloaded, nothing is reported back, and 0 is
      // returned.
      if (!webSocket.TestIsConnected(CONNECTION_TIME_OUT, selectFeedback)) {
        FeedbackHandler.SetProgress(selectFeedback, "No connection to wide server at this moment...");
        if (selectExceptionFeedback != null) selectExceptionFeedback.ExceptionFeedback(new Exception("No connection to Wide"), "No connection to wide");
        return 0;
      }

      // Download messages
      byte[] data;
      WideCommunicationPacking.MessageDownloadRequest(out data, keyIndex, batchSize, encryptor);
      // willNeverCancel is a SocketCancelator that this class never triggers, so the request can
      // only end on completion or on CONNECTION_TIME_OUT.
      byte[] raw = webSocket.GetSendData(data, CONNECTION_TIME_OUT, willNeverCancel);
      Message[] messages;
      MessageTransportPreferences[] preferences;
      WideCommunicationPacking.MessageDownloadResponse(raw, out messages, out preferences, encryptor);

      // Index transport preferences by account
      Dictionary<Guid, MessageTransportPreferences> preferencesByAccountID = new Dictionary<Guid, MessageTransportPreferences>();
      foreach (MessageTransportPreferences p in preferences) {
        // Dictionary.Add throws on a repeated AccountID, so the response must hold at most one
        // preference entry per account.
        preferencesByAccountID.Add(p.AccountID, p);
      }

      // Send messages
      List<Guid> handledOK = new List<Guid>();
      List<Guid> handledNOK = new List<Guid>();
      foreach (Message message in messages) {
        // Each message is sent on its own; a failure marks only that message as not handled and
        // does not stop the rest of the batch.
        if (handleMessage(message, preferencesByAccountID, selectExceptionFeedback)) {
          handledOK.Add(message.ID);
        } else {
          // Sending failed
          handledNOK.Add(message.ID);
        }
      }

      // Mark messages as sent
      WideCommunicationPacking.MessageHandleCompleteRequest(out data, keyIndex, handledOK.ToArray(), handledNOK.ToArray(), encryptor);
      raw = webSocket.GetSendData(data, CONNECTION_TIME_OUT, willNeverCancel);
      // no return data, pp

      return messages.Length;// kind of "number of messages handled"
    }

    private bool handleMessage(Message selectMessage, Dictionary<Guid, MessageTransportPreferences> preferencesByAccountID, IExceptionFeedback selectExceptionFeedback) {
      try {
        // The indexer throws KeyNotFoundException when no preferences exist for the recipient or
        // sender; the catch below then counts the message as failed.
        MessageTransportPreferences destination = preferencesByAccountID[selectMessage.To];
        MessageTransportPreferences source = preferencesByAccountID[selectMessage.From];

        // This flag is always true, so the return false after the block is never reached.
        bool exceptionCaught = true;

        if (exceptionCaught) {
          // Make mail
          string body = selectMessage.RichFormatBody;
          // if message has no html, there's no html
          if (string.IsNullOrEmpty(body)) {
            body = selectMessage.PlainTextBody;
          }
          List<string> attachNames = new List<string>();
          List<byte[]> attachContents = new List<byte[]>();
          // add attachments, if any
          if (!string.IsNullOrEmpty(selectMessage.AttachmentName1)) {
            attachNames.Add(selectMessage.AttachmentName1);
            attachContents.Add(selectMessage.Attachment1);
          }
          if (!string.IsNullOrEmpty(selectMessage.AttachmentName2)) {
            attachNames.Add(selectMessage.AttachmentName2);
            attachContents.Add(selectMessage.Attachment2);
          }
          if (!string.IsNullOrEmpty(selectMessage.AttachmentName3)) {
            attachNames.Add(selectMessage.AttachmentName3);
            attachContents.Add(selectMessage.Attachment3);
          }

          // Uses the feedback given to the constructor, not the one passed to HandleMessages.
          FeedbackHandler.SetProgress(feedback, "Will send e-mail to {" + destination.EmailAddress + "} from {" + source.EmailAddress + "}");
          // Send mail
          emailService.Send(source.EmailAddress, source.RealName, destination.EmailAddress, destination.RealName, selectMessage.Subject, body, attachNames.ToArray(), attachContents);
          return true;
        }
        return false;
      }
      catch (Exception e1) {
        // Reports the failure to the constructor's feedback, and to the exception feedback too
        // when one was supplied.
        FeedbackHandler.SetProgress(feedback, "Could not send message {" + selectMessage.ID.ToString() + "}");
        FeedbackHandler.SetProgress(feedback, e1.ToString());
        if (selectExceptionFeedback != null) selectExceptionFeedback.ExceptionFeedback(e1, "Could not send message {" + selectMessage.ID.ToString() + "}");
        return false;
      }
    }
    Encryption encryptor;
    int keyIndex;
    IEmailService emailService;
    IWebSocket webSocket;
    IFeedback feedback;
    int batchSize;
    private SocketCancelator willNeverCancel = new SocketCancelator();
    /// <summary>
    /// Applies to the connection test and to both requests sent to the server.
    /// </summary>
    public static readonly TimeSpan CONNECTION_TIME_OUT = TimeSpan.FromSeconds(31);
  }
}
