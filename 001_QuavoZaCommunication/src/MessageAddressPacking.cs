/*
 * Packs and unpacks the address part of a message as a byte array whose first byte selects the
 * addressing type: 1 is a role plus a system key, 2 is a 32-bit system user ID plus a system key,
 * and 3 is a 16-byte global user ID. The GetAddressData overloads write these layouts. A receiver
 * reads byte 0 with GetAddressingMode and then calls the matching reader. None of the readers
 * checks the type byte or the array length.
 */
using System;

namespace QuavoZa.Communication
{
 /*
  * Allocation guidelines
  * the 1st byte type of addressing
  * 
  * enum MessageAddressingEnum
  * {
  *      CallbackDelegate = 0
  *      Role = 1,
  *      UserID = 2,
  *      GlobalUserID = 3
  * }
  * */

 internal static class MessageAddressPacking
 {
  #region Constructors

  #endregion

  #region Public Static Methods

  public static byte[] GetAddressData(WideAccountRoleEnum selectRole, string selectSystemKey)
  {
   byte[] systemKeyInBytes = System.Text.Encoding.UTF8.GetBytes(selectSystemKey);
   // Layout is [1][role][UTF-8 key], so the role must fit in one byte; for example, key "ab" gives
   // a 4-byte array.
   byte[] addressData = new byte[2 + systemKeyInBytes.Length];
   addressData[0] = 1; // adressingType
   addressData[1] = (byte)selectRole;
   Buffer.BlockCopy(systemKeyInBytes, 0, addressData, 2, systemKeyInBytes.Length);
   return addressData;
  }

  public static byte[] GetAddressData(Guid selectGlobaluserID)
  {
   byte[] addressData = new byte[17];
   addressData[0] = 3; // adressingType
   Buffer.BlockCopy(selectGlobaluserID.ToByteArray(), 0, addressData, 1, 16);
   return addressData;
  }

  public static byte[] GetAddressData(int selectSystemUserID, string selectSystemKey)
  {
   byte[] systemKeyInBytes = System.Text.Encoding.UTF8.GetBytes(selectSystemKey);
   byte[] addressData = new byte[5 + systemKeyInBytes.Length];
   addressData[0] = 2; // adressingType
   // BitConverter uses the machine's byte order, so GetUserSystemAddress reads the ID back
   // correctly only on a machine with the same endianness.
   Buffer.BlockCopy(BitConverter.GetBytes(selectSystemUserID), 0, addressData, 1, 4);
   Buffer.BlockCopy(systemKeyInBytes, 0, addressData, 5, systemKeyInBytes.Length);
   return addressData;
  }

  public static MessageAddressingEnum GetAddressingMode(byte[] data)
  {
   return (MessageAddressingEnum)data[0];
  }

  public static void GetRole(byte[] data, out WideAccountRoleEnum role, out string selectSystemKey)
  {                                                                                        
   role = (WideAccountRoleEnum)data[1];                                                        
   // The key is everything after byte 1; a 2-byte array yields an empty key.
   selectSystemKey = System.Text.Encoding.UTF8.GetString(data, 2, data.Length - 2);
  }

  public static void GetUserSystemAddress(byte[] data, out int selectSystemUserID, out string selectSystemKey)
  {
   selectSystemUserID = BitConverter.ToInt32(data, 1);
   // The key starts after the type byte and the 4 ID bytes.
   selectSystemKey = System.Text.Encoding.UTF8.GetString(data, 5, data.Length - 5);        
  }

  public static Guid GetGlobalUserID(byte[] data)
  {
   byte[] guidBytes = new byte[16];
   Buffer.BlockCopy(data, 1, guidBytes, 0, 16);
   return new Guid(guidBytes);
  }

  #endregion
 }
}
