using System.Collections.Generic;
using System.Net.Mail;
using System.Net;
using System.IO;

namespace QuavoZa.Communication
{
  /// <summary>
  /// Standard SMTP-mail service
  /// </summary>
  public class EmailService:IEmailService
  {
    /// <summary>
    ///The default smtp port, specified to be 25
    /// </summary>
    public const int DEFAULT_SMTP_PORT = 25;

    /// <summary>
    /// The target smtp address
    /// </summary>
    public string Smtp { get; private set; }
    /// <summary>
    /// The target smtp port
    /// </summary>
    public int Port { get; private set; }
    /// <summary>
    /// The username, useful for entering "impersonation-mode"
    /// </summary>
    private string userName;
    /// <summary>
    /// The password for username (will give null to no username, so '"" is not the same as null'
    /// </summary>
    private string passWord;

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="selectSmtpAddress">The smtp address to use</param>
    public EmailService(string selectSmtpAddress):this(selectSmtpAddress, DEFAULT_SMTP_PORT) {}
    /// <summary>
    /// Explicit port constructor, no username
    /// </summary>
    /// <param name="selectSmtpAddress">The smtp address to use</param>
    /// <param name="selectPort">The port</param>
    public EmailService(string selectSmtpAddress, int selectPort):this(selectSmtpAddress, selectPort, null, null) {}
    /// <summary>
    /// Full fledged constructor
    /// </summary>
    /// <param name="selectSmtpAddress">The smtp address to use</param>
    /// <param name="selectPort">The port</param>
    /// <param name="selectUsername">If used, use "domain\name" or "name@domain.example" for username</param>
    /// <param name="selectPassword">If used, the password to use (use null for anonymous, not "")</param>
    public EmailService(string selectSmtpAddress, int selectPort, string selectUsername, string selectPassword)
    {
      // Nothing is checked here; a bad host or port only shows up when Send runs.
      Smtp = selectSmtpAddress;
      Port = selectPort;
      this.userName = selectUsername;
      this.passWord = selectPassword;
    }

    #region IEmailService Members

    /// <summary>
    /// Sends a message through the SMTP-service
    /// </summary>
    /// <param name="selectFromAddress">The e-mail of the source</param>
    /// <param name="selectFromDisplayName">The (potentionally human readable) display name of the source</param>
    /// <param name="selectToAddress">The e-mail of the destination</param>
    /// <param name="selectToDisplayName">The (potentionally human readable) display name of the destination</param>
    /// <param name="selectSubject">The subject</param>
    /// <param name="selectBody">The body (may be HTML if that is option in selected service)</param>
    /// <param name="selectAttachementNames">The attachment names (must corrospond to it's data)</param>
    /// <param name="selectAttachementData">The attachment datas (must corrospond to it's name).</param>
    public void Send(string selectFromAddress, string selectFromDisplayName, string selectToAddress, string selectToDisplayName, string selectSubject, string selectBody, string[] selectAttachementNames, List<byte[]> selectAttachementData)
    {
      // Create the smtp client
      SmtpClient smtpClient = new SmtpClient(Smtp, Port);
        // If impersonation mode ...
        if (!string.IsNullOrEmpty(userName) && passWord != null)
      {
          // don't use normal security but probably username + password
        smtpClient.UseDefaultCredentials = false;
          // set the new username + password
        smtpClient.Credentials = new NetworkCredential(userName, passWord);
      }

      // Body of mail
        MailMessage message = new MailMessage();
        // Set up the addresses
        message.To.Add(new MailAddress(selectToAddress, selectToDisplayName));
        // MailAddress throws FormatException for an address it cannot parse, before anything is
        // sent.
        message.From = new MailAddress(selectFromAddress, selectFromDisplayName);
        // Set subject and body
        message.Subject = selectSubject;
        // IsBodyHtml is never set, so the body is always sent as plain text, even when it holds
        // HTML.
        message.Body = selectBody;

        // For each attachment...
        for (int i = 0; i < selectAttachementNames.Length; i++)
      {
        // First there was a memory stream, created from the data
        MemoryStream stream = new MemoryStream(selectAttachementData[i]);
          // Add attachment using the memory stream and the name
            message.Attachments.Add(new Attachment(stream, selectAttachementNames[i]));
      }
        // Send the mail
        try
        {
          smtpClient.Send(message);
        }
        finally
        {
          // Release the attachments and their streams, and the connection, sent or not
          message.Dispose();
          smtpClient.Dispose();
        }
      
    }
    #endregion
  }
}
