using System;
using System.Collections.Generic;
using System.Text;

namespace QuavoZa.Communication
{
  /// <summary>
  /// The account-by-account message transport preferences.
  /// </summary>
  public class MessageTransportPreferences
  {
    /// <summary>
    /// Empty default constructor
    /// </summary>
    public MessageTransportPreferences()
    { 
    }
    /// <summary>
    /// Intended just to come from ToBinary
    /// </summary>
    /// <param name="data">Data from ToBinary</param>
    public MessageTransportPreferences(byte[] data)
    {
      // Expects at least three parts in the order written by ToBinary: the account GUID, the UTF-8
      // e-mail address and the UTF-8 real name. The Guid constructor needs exactly 16 bytes.
      List<byte[]> temp = BinaryJoiner.ToSeveralArrays(data);
      AccountID = new Guid(temp[0]);
      EmailAddress = Encoding.UTF8.GetString(temp[1]);
      RealName = Encoding.UTF8.GetString(temp[2]);
    }

    #region Properties
    /// <summary>
    /// The Wide account who is having these transport preferences
    /// </summary>
    public Guid AccountID { get; set; }
    /// <summary>
    /// The e-mail address of that account
    /// </summary>
    public string EmailAddress { get; set; }
    /// <summary>
    /// The real (display-) name of that account
    /// </summary>
    public string RealName { get; set; }
    #endregion

    #region Binary related functions
    /// <summary>
    /// Converts this object into binary form, 
    /// suitable for network transport or storage in binary files.
    /// </summary>
    /// <returns>Self as a packet of binary data</returns>
    public byte[] ToBinary()
    {
      List<byte[]> container = new List<byte[]>();
      // Sixteen bytes, the size expected by the Guid constructor when reading the data back.
      container.Add(AccountID.ToByteArray());
      // Just to make sure these aren't nulls
      if (EmailAddress == null) EmailAddress = string.Empty;
      if (RealName == null) RealName = string.Empty;
      container.Add(Encoding.UTF8.GetBytes(EmailAddress));
      container.Add(Encoding.UTF8.GetBytes(RealName));
      return BinaryJoiner.ToOneArray(container);
    }
    #endregion
  }
}
