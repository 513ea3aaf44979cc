/*
 * Checks the Bumblebee relay layer in process: an open relay, a secure relay whose keys come from
 * passwords, the HTTP binary client's call headers and the language repository's binary round
 * trip. PasswordKeys serves a SecureServiceRelay as both key provider and token context.
 * Authentication echoes its inputs back, so a test can see what reached the service after
 * decryption. The secure-relay tests go through InProcessLink, so no network is involved there.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Language;
using QuavoZa.Communication.Bumblebee.Language.Repository;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;
using Xunit;

namespace QuavoZa.Tests
{
    public class RelayTests
    {
        private static readonly Uri WideUri = new Uri("http://127.0.0.1/wide/bumblebeeservice.aspx");

        private class PasswordKeys : ISecureServiceRelayEncryptionKeyProvider, ITokenContextManager
        {
            /// <summary>
            /// Key id "anna" maps to the hash of "secret" and any other id to the hash of "other".
            /// A logon as anna therefore gets through only when the client's password gives the
            /// same hash.
            /// </summary>
            public Guid GetEncryptionKey(string keyId) { return Encryption.GetPasswordHash(keyId == "anna" ? "secret" : "other"); }
            /// <summary>
            /// Only the empty token registers; the unauthenticated logon call is expected to carry
            /// it.
            /// </summary>
            public bool TryRegisterCurrent(string token) { return token == ""; }
            public void UnregisterCurrent() { }
        }

        private class Authentication : IWideAuthenticationService
        {
            public TryResult<AuthenticationResult> Logon(string username, string password)
            {
                // Always succeeds, putting the username into the token and the password into
                // EncryptionKeyID, which the right-password test reads back.
                return new TryResult<AuthenticationResult>(new AuthenticationResult { AuthenticationToken = "token-" + username, EncryptionKeyID = password }, true);
            }
        }

        private static WideAuthenticationServiceClient AuthenticationClient()
        {
            var keys = new PasswordKeys();
            // The relay is registered under the authentication client's service id, so the
            // client's calls reach it directly in memory.
            var link = new InProcessLink().Add(new SecureServiceRelay<IWideAuthenticationService>(WideAuthenticationServiceClient.SECURE_SERVICE_ID, new Authentication(), keys, keys));
            return new WideAuthenticationServiceClient(link, WideUri, Guid.NewGuid());
        }

        [Fact]
        public void OpenRelayCallReturnsTheServiceAnswer()
        {
            var link = new InProcessLink().Add(new OpenServiceRelay<ILauncherMetaDataProvider>(LauncherMetaDataProviderClient.OPEN_SERVICE_ID, new DefaultLauncherMetaDataProvider()));
            // Only the default provider's feed URL is compared; the other arguments go through
            // unchecked.
            var result = new LauncherMetaDataProviderClient(link, WideUri, Guid.NewGuid()).GetInitialLauncherData(LanguageEnum.Default, 1053, "pc", "user", "domain");
            Assert.True(result.Success);
            Assert.Equal("https://launcher.example/sv/launcher/", result.Result.FeedUrl);
        }

        [Fact]
        public void BinarySocketClientSendsTheCallIdThatTheServerReads()
        {
            var url = "http://127.0.0.1:" + WideServerProcess.FreePort() + "/wide/";
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                // GetContextAsync is started before the call so the request is not missed.
                var received = listener.GetContextAsync();
                // GetSendData blocks until a response arrives, so it runs on a task while the
                // listener takes the request.
                var call = System.Threading.Tasks.Task.Run(() => new BinarySocketClient().GetSendData(new Uri(url + "bumblebeeservice.aspx"), TimeSpan.FromSeconds(5), Guid.NewGuid(), 7, new byte[] { 1 }));
                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                var headers = received.Result.Request.Headers;
                // Reading the three headers the client sent with the server-side helper must give
                // back call id 7.
                Assert.Equal(7, BinaryServerHelper.Receive("POST", new byte[] { 1 }, headers[BinaryServerHelper.TIMEOUT_HEADER], headers[BinaryServerHelper.CLIENT_ID_HEADER], headers[BinaryServerHelper.CALL_ID_HEADER]).CallId);
                // Closing the response lets the client call finish; the bounded wait's outcome is
                // not asserted.
                received.Result.Response.Close();
                call.Wait(TimeSpan.FromSeconds(10));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void SecureRelayLogonWithTheRightPasswordReachesTheService()
        {
            var result = AuthenticationClient().Logon("anna", "secret");
            Assert.True(result.Success);
            Assert.Equal("token-anna", result.Result.AuthenticationToken);
            Assert.Equal("secret", result.Result.EncryptionKeyID);
        }

        [Fact]
        public void SecureRelayLogonWithAWrongPasswordFailsWithoutException()
        {
            var result = AuthenticationClient().Logon("anna", "wrong");
            // A wrong password gives Success false and a null Result rather than an exception.
            Assert.False(result.Success);
            Assert.Null(result.Result);
        }

        [Fact]
        public void SecureRelayAnswersEncryptionErrorWhenAWrongKeyStillDecrypts()
        {
            var keys = new PasswordKeys();
            var relay = new SecureServiceRelay<IWideAuthenticationService>(WideAuthenticationServiceClient.SECURE_SERVICE_ID, new Authentication(), keys, keys);
            // The client side encrypts with a key from "wrong", while the relay decrypts anna's
            // packages with the key from "secret".
            var wrongKey = new Encryption(EncryptionAlgorithmEnum.Rijndael_128, Encryption.GetPasswordHash("wrong"));
            var serverKey = new Encryption(EncryptionAlgorithmEnum.Rijndael_128, keys.GetEncryptionKey("anna"));
            var command = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            // The first IV (from a fixed sequence) whose ciphertext the server's key decrypts
            // with valid padding into bytes that are no command.
            byte[] data = null;
            // Each i gives a different IV and so a different ciphertext. The loop stops at the
            // first one the server key decrypts without a CryptographicException, and it has no
            // upper bound.
            for (var i = 0; data == null; i++)
            {
                var candidate = wrongKey.Encrypt(command, new Guid(i, 0, 0, new byte[8]));
                try { serverKey.Decrypt(candidate); data = candidate; } catch (CryptographicException) { }
            }

            // Key id "anna" in the package makes the relay decrypt with the "secret" key, yielding
            // bytes that pass decryption but are no command.
            var response = relay.Respond(RelayHelper.GetPackage(WideAuthenticationServiceClient.SECURE_SERVICE_ID, "anna", data));
            Assert.Equal(BinaryLinkResponseType.EncryptionError, response.ResponseType);
        }

        [Fact]
        public void LanguageRepositoryReadsBackWhatItWrote()
        {
            // Fifty phrases with non-ASCII letters check that both the text encoding and the order
            // survive ToBinary.
            var phrases = Enumerable.Range(0, 50).Select(i => new Phrase(Guid.NewGuid(), "Fras nummer " + i + " åäö")).ToArray();
            var read = new LanguageRepository(new LanguageRepository(42, LanguageEnum.Swedish, phrases).ToBinary());
            Assert.Equal(42, read.Version);
            Assert.Equal(LanguageEnum.Swedish, read.Language);
            // Each phrase is compared as id plus value, in order.
            Assert.Equal(phrases.Select(p => p.StringId + p.Value), read.Phrases.Select(p => p.StringId + p.Value));
        }
    }
}
