/*
 * Encrypts serialized token data with a Rijndael-128 Encryption keyed by a GUID derived from the
 * authentication key, and decrypts and parses it back. Both directions derive the key the same
 * way, so loading needs the same key string that produced the data.
 */
using System;
using System.Security.Cryptography;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public static class AccessTokenDataHelper
    {
        public static byte[] GetTokenBinaryData(string authenticationKey, IAccessTokenData token)
        {
            return GetEncryption(authenticationKey).Encrypt(AccessTokenData.ToBinary(token));
        }
        public static Guid GetEncryptionKey(string authenticationKey)
        {
            return Encryption.GetPasswordHash(authenticationKey);
        }
        public static Encryption GetEncryption(string authenticationKey)
        {
            return new Encryption(EncryptionAlgorithmEnum.Rijndael_128, GetEncryptionKey(authenticationKey));
        }

        /// <summary>
        /// A CryptographicException from decrypting or parsing yields false with a null token; any
        /// other exception is rethrown to the caller.
        /// </summary>
        public static bool TryLoadTokenData(Encryption encryption, byte[] data, out IAccessTokenData token)
        {
            try
            {
                byte[] deCrypted = encryption.Decrypt(data);
                token = AccessTokenData.FromBinary(deCrypted);
                return true;
            }
            catch (CryptographicException)
            {
                
            }
            catch
            {
                throw;
            }
            token = null;
            return false;
        }

        public static bool TryLoadTokenData(string authenticationKey, byte[] data, out IAccessTokenData token)
        {
            Encryption encryption = GetEncryption(authenticationKey);
            return TryLoadTokenData(encryption, data, out token);
        }
    }
}
