// Stand-in for the Wide server's sign-in state: the keys and tokens that Logon issues, kept in
// memory for as long as the server runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.WideServer
{
    public class WideSession
    {
        public string Username { get; set; }
        public AuthenticationResult Authentication { get; set; }
    }

    /// <summary>
    /// A username as keyId gets the hash of that user's password, so a logon with a wrong password
    /// cannot be decrypted; an issued key id gets its session key. Any other keyId is refused.
    /// </summary>
    public class WideKeyProvider : ISecureServiceRelayEncryptionKeyProvider
    {
        private static readonly ConcurrentDictionary<string, WideSession> sessionsByKeyId = new ConcurrentDictionary<string, WideSession>();
        private static readonly ConcurrentDictionary<string, WideSession> sessionsByToken = new ConcurrentDictionary<string, WideSession>();
        private readonly string _dataFile;

        public WideKeyProvider(string dataFile)
        {
            _dataFile = dataFile;
        }

        public Guid GetEncryptionKey(string keyId)
        {
            if (sessionsByKeyId.TryGetValue(keyId, out var session))
            {
                return session.Authentication.EncryptionKey;
            }
            var user = WideData.Load(_dataFile).FindUser(keyId);
            if (user == null)
            {
                throw new KeyNotFoundException("No key {" + keyId + "}");
            }
            return Encryption.GetPasswordHash(user.Password);
        }

        public static AuthenticationResult Issue(WideUser user)
        {
            var session = new WideSession
            {
                Username = user.Username,
                Authentication = new AuthenticationResult
                {
                    AuthenticationToken = Guid.NewGuid().ToString("N"),
                    EncryptionKey = Guid.NewGuid(),
                    EncryptionKeyID = "session:" + Guid.NewGuid().ToString("N"),
                    UserID = user.GlobalId
                }
            };
            sessionsByKeyId[session.Authentication.EncryptionKeyID] = session;
            sessionsByToken[session.Authentication.AuthenticationToken] = session;
            return session.Authentication;
        }

        internal static WideSession FindByToken(string token)
        {
            sessionsByToken.TryGetValue(token ?? string.Empty, out var session);
            return session;
        }
    }

    /// <summary>
    /// The logon service takes only the empty token; every other secure service takes only a
    /// token that Logon issued, and the call then runs as that token's user.
    /// </summary>
    public class WideTokenContextManager : ITokenContextManager
    {
        [ThreadStatic]
        private static WideSession current;
        private readonly bool _forLogon;

        public WideTokenContextManager(bool forLogon)
        {
            _forLogon = forLogon;
        }

        public static WideSession Current
        {
            get { return current; }
        }

        public bool TryRegisterCurrent(string token)
        {
            if (_forLogon)
            {
                return token == string.Empty;
            }
            current = WideKeyProvider.FindByToken(token);
            return current != null;
        }

        public void UnregisterCurrent()
        {
            current = null;
        }
    }
}
