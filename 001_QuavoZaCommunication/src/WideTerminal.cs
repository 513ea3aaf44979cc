/*
 * Holds protocol and timeout constants, turns build numbers into letter codes, resolves service
 * page URLs and sends messages; the class itself is marked obsolete. The three public SendMessage
 * overloads each fix one addressing form and pass on to sendMessage. sendMessage packs the address
 * through MessageAddressPacking, builds the request through WideCommunicationPacking and hands the
 * bytes to the caller's socket with DEFAULT_TIME_OUT. Dispose does nothing.
 */
using System;
using QuavoZa.Communication.Net;

namespace QuavoZa.Communication
{
 [Obsolete()]
 public sealed class WideTerminal: IDisposable
 {
  #region Constants

  public const byte PROTOCOLL_VERSION = 2;

  [Obsolete()]
  public const string WIDE_SERVER_URL_1 = "http://wide1.vendor.example/wide/";
  [Obsolete()]
  public const string WIDE_SERVER_URL_2 = "http://wide2.vendor.example/wide/";
  [Obsolete()]
  public const string WIDE_SERVER_URL_3 = "http://wide3.vendor.example/wide/";
  public const int RESET_PASSWORD_TIMEOUT_HOURS = 24;
  public static readonly TimeSpan INITIALIZATION_TIME_OUT = new TimeSpan(0, 0, 3);
  public static readonly TimeSpan DEFAULT_TIME_OUT = new TimeSpan(0, 0, 30);
  public static readonly TimeSpan TEST_AVIALABLE_TIME_OUT = new TimeSpan(0, 0, 10);
  public static readonly TimeSpan WIDE_COMMAND_TIME_OUT = new TimeSpan(0, 1, 0);

  #endregion

  #region Constructors

  #endregion

  #region Private Fields

  /// <summary>
  /// Guards the lazy creation of serviceUrls in GetWideUrlServicePage.
  /// </summary>
  private static Object lockUrls = new Object(); //Lås för att hantera wide service url:erna
  private static string[] serviceUrls = null;
  private static Object lockDefaultClient = new Object(); //Lås för att hantera standardsocketklienten

  #endregion

  #region Public Enums

  public enum ResetPasswordResponse
  {
   Ok = 0,
   UserNotFound = 1
  }

  /// <summary>
  /// Each value is used directly as an index into serviceUrls, so the order must match that array.
  /// </summary>
  public enum WideServerUrlEnum
  {
   Url1 = 0, //WIDE_SERVER_URL_1
   Url2 = 1, //WIDE_SERVER_URL_2
   Url3 = 2  //WIDE_SERVER_URL_3
  }

  #endregion

  #region Internal Fields

  internal static Guid RESET_PASSWORD_ENCRYPTION_KEY = new Guid("00000000-0000-0000-0000-000000000000");

  #endregion

  #region Public Static Methods

  /// <summary>
  /// Each decimal digit maps to a letter. 8 and 9 skip to K and L, and any other character, such as
  /// a minus sign, becomes X; for example, 1208 gives "BCAK" and -5 gives "XF".
  /// </summary>
  public static string GetBuildVersionAsLetters(int selectBuildVersion)
  {
   string numbers = selectBuildVersion.ToString();
   string retVal = string.Empty;
   char[] chars = numbers.ToCharArray();
   for (int n = 0; n < chars.Length; n++)
   {
    char c;
    switch (chars[n])
    {
     case '0': c = 'A'; break;
     case '1': c = 'B'; break;
     case '2': c = 'C'; break;
     case '3': c = 'D'; break;
     case '4': c = 'E'; break;
     case '5': c = 'F'; break;
     case '6': c = 'G'; break;
     case '7': c = 'H'; break;
     case '8': c = 'K'; break;
     case '9': c = 'L'; break;
     default: c = 'X'; break;
    }
    retVal += c.ToString();
   }
   return retVal;
  }

  public static string GetWideUrlServicePage(WideServerUrlEnum selectWideServerUrl)
  {
   lock (lockUrls)
   {
    // The array is built once, on the first call; the lock keeps concurrent first calls from
    // racing.
    if (serviceUrls == null)
    {
     serviceUrls = new string[3]
     {
      "http://wide1.vendor.example/wide/service.aspx", //WideServerUrlEnum.Url1
      "http://wide2.vendor.example/wide/service.aspx", //WideServerUrlEnum.Url2
      "http://wide3.vendor.example/wide/service.aspx"  //WideServerUrlEnum.Url3
     };
    }
    // A value outside 0..2 throws IndexOutOfRangeException.
    return serviceUrls[(int)selectWideServerUrl];
   }
  }
  #endregion

  #region Reset Password


  /// <summary>
  /// Through these overloads the sender global user ID is always Guid.Empty.
  /// </summary>
  public static void SendMessage(Message selectMessage, Encryption selectEncryption, IWebSocket selectSocket, string selectSenderSystem, WideAccountRoleEnum selectTo, string selectToSystemKey)
  {
   sendMessage(selectMessage, selectEncryption, selectSocket, selectSenderSystem, Guid.Empty, selectTo, null, 0, selectToSystemKey);
  }

  public static void SendMessage(Message selectMessage, Encryption selectEncryption, IWebSocket selectSocket, string selectSenderSystem, Guid selectToGlobalUserID)
  {
   sendMessage(selectMessage, selectEncryption, selectSocket, selectSenderSystem, Guid.Empty, null, selectToGlobalUserID, 0, string.Empty);
  }

  public static void SendMessage(Message selectMessage, Encryption selectEncryption, IWebSocket selectSocket, string selectSenderSystem, int selectToSystemUserID, string selectToSystemKey)
  {
   sendMessage(selectMessage, selectEncryption, selectSocket, selectSenderSystem, Guid.Empty, null, null, selectToSystemUserID, selectToSystemKey);
  }

  private static void sendMessage(Message selectMessage, Encryption selectEncryption, IWebSocket selectSocket, string selectSenderSystem, Guid selectSenderGlobalUserID, WideAccountRoleEnum? selectTo, Guid? selectToGlobalUserID, int selectToSystemUserID, string selectToSystemKey)
  {
   byte[] addressData;
   // Checked in this order: role, then global user ID, and otherwise system user ID. Each public
   // overload sets only one of them.
   if (selectTo != null)
    addressData = MessageAddressPacking.GetAddressData(selectTo.Value, selectToSystemKey);
   else if (selectToGlobalUserID != null)
    addressData = MessageAddressPacking.GetAddressData(selectToGlobalUserID.Value);
   else
    addressData = MessageAddressPacking.GetAddressData(selectToSystemUserID, selectToSystemKey);

   byte[] msg;
   WideCommunicationPacking.SendMessageRequest(out msg, selectSenderGlobalUserID, selectSenderSystem, selectEncryption, selectMessage, addressData);
   // A fresh SocketCancelator is made for each send; the wait is bounded by DEFAULT_TIME_OUT (30
   // seconds).
   selectSocket.GetSendData(msg, DEFAULT_TIME_OUT, new SocketCancelator());
  }

  #endregion

  #region IDisposable

  /// <summary>
  /// No resources are held, so there is nothing to release.
  /// </summary>
  public void Dispose()
  {
  }

  #endregion
 }
}
