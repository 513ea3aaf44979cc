/*
 * Holds the result of an authentication together with an encryption key and its id, which it hands
 * out as the current key through IEncryptionKeyProvider.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class AuthenticationResult : QuavoZa.Communication.Bumblebee.ServiceRelay.IEncryptionKeyProvider
    {
        public string AuthenticationToken { get; set; }
        public Guid EncryptionKey { get; set; }
        public string EncryptionKeyID { get; set; }
        public Guid UserID { get; set; }

        #region IEncryptionKeyProvider Members

        public void GetCurrent(out string keyId, out Guid key)
        {
            keyId = this.EncryptionKeyID;
            key = this.EncryptionKey;
        }

        #endregion
    }
}
