using System;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    public interface IEncryptionKeyProvider
    {
        /// <summary>
        /// Returns keyId and key together so they stay paired.
        /// ISecureServiceRelayEncryptionKeyProvider maps a keyId back to its key.
        /// </summary>
        void GetCurrent(out string keyId, out Guid key);
    }

    public interface IAuthenticationTokenProvider
    {
        string GetCurrentToken();
        /// <summary>
        /// Takes no arguments and returns nothing; read the new value through GetCurrentToken.
        /// </summary>
        void Refresh();
    }

    public interface ITokenContextManager
    {
        /// <summary>
        /// Returns bool rather than throwing, so callers must check the result.
        /// </summary>
        bool TryRegisterCurrent(string token);
        void UnregisterCurrent();
    }

    /// <summary>
    /// Interface for providing an encryption key based on keyId
    /// </summary>
    public interface ISecureServiceRelayEncryptionKeyProvider
    {
        /// <summary>
        /// Returns the encryption key of a specific keyId
        /// </summary>
        Guid GetEncryptionKey(string keyId);
    }
}
