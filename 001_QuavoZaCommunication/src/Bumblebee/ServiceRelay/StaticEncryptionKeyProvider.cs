/*
 * Hands out one fixed key identifier and key, both set at construction, on every GetCurrent call;
 * nothing rotates them, so callers always receive the same pair.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    public class StaticEncryptionKeyProvider : IEncryptionKeyProvider
    {
        private string _keyIdentifier;
        private Guid _keyData;

        public StaticEncryptionKeyProvider(string id, Guid keyData)
        {
            _keyIdentifier = id;
            _keyData = keyData;
        }

        public void GetCurrent(out string keyId, out Guid key)
        {
            keyId = _keyIdentifier;
            key = _keyData;
        }
    }
}
