/*
 * Carries calls on a service interface across the binary link. On the calling side, CallService
 * evaluates a method-call expression and packages the method name, current token and arguments,
 * encrypted with the provider's current key. It hands the package to a send function and refreshes
 * the token and retries on authentication failure. On the serving side, Respond finds the key by
 * id, decrypts the command, registers its token, invokes the named method on the wrapped instance
 * and returns the encrypted result, mapping each failing stage to its own response type.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Logging;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
	/// <summary>
	/// Wraps an interface service (Server) in a relay. RCP-calls are serialized, and encrypted
	/// for later decryption and deserialization. 
	/// </summary>

	public class SecureServiceRelay<TService> : IRelayService
	{
		readonly static IQuavoZaLogger _logger = QuavoZaLogManager.GetLogger(typeof(SecureServiceRelay<TService>));

		ISecureServiceRelayEncryptionKeyProvider _keyProvider;
		TService _serviceInstance;
		ITokenContextManager _tokenContextManager;

		public static readonly EncryptionAlgorithmEnum EncryptionAlgorithm = EncryptionAlgorithmEnum.Rijndael_128;

		const int REFRESH_TOKEN_MAX_COUNT = 2;

		public int ServiceId { get; private set; }


		/// <summary>
		/// CallService uses only ServiceId, so this constructor is enough for calling; Respond
		/// needs the key provider, instance and token manager from the other constructor.
		/// </summary>
		public SecureServiceRelay(int serviceId)
		{
			ServiceId = serviceId;
		}

		public SecureServiceRelay(int serviceId, TService serviceInstance,
			 ISecureServiceRelayEncryptionKeyProvider keyProvider, 
			 ITokenContextManager tokenContextManager)
		{
			ServiceId = serviceId;
			_serviceInstance = serviceInstance;
			_keyProvider = keyProvider;
			_tokenContextManager = tokenContextManager;
		}

		public T CallService<T>(Expression<Func<TService, T>> expression, Func<byte[], byte[]> getSendData,
			 IEncryptionKeyProvider keyProvider, IAuthenticationTokenProvider tokenProvider)
		{
			var call = (MethodCallExpression)expression.Body;
			var method = call.Method;
			// Each argument expression is compiled and run, so captured variables and nested calls
			// are evaluated here, on the caller's side.
			var args = call.Arguments.Select(x => Expression.Lambda<Func<object>>(Expression.Convert(x, typeof(object)))
				 .Compile().Invoke()).ToArray();
			return CallServiceRecursive<T>(method, getSendData, keyProvider, tokenProvider, 0, args);
		}

		T CallServiceRecursive<T>(MethodBase method, Func<byte[], byte[]> getSendData, 
			 IEncryptionKeyProvider keyProvider, IAuthenticationTokenProvider tokenProvider, int stackCount, object[] args)
		{
			Guid encryptionkey;
			string encryptionkeyId;
			// Key and token are fetched on every attempt, so a retry uses the refreshed token.
			keyProvider.GetCurrent(out encryptionkeyId, out encryptionkey);
			var encryption = new Encryption(EncryptionAlgorithm, encryptionkey);

			var token = tokenProvider.GetCurrentToken();
			var binaryData = RelayHelper.SerializeEncryptAndCompress(method.Name, token, args, encryption);

			var package = RelayHelper.GetPackage(ServiceId, encryptionkeyId, binaryData);

			byte[] data;
			try
			{
				data = getSendData(package);
			}
			catch (BinaryLinkFailException ee)
			{
				if (ee.BinaryLinkResponse.ResponseType == BinaryLinkResponseType.AuthenticationFail)
				{
					// With a limit of 2, a call makes at most three attempts: failures at stack
					// counts 0 and 1 refresh and retry, and the failure at 2 is rethrown.
					if (stackCount >= REFRESH_TOKEN_MAX_COUNT)
						throw;

					tokenProvider.Refresh();
					return CallServiceRecursive<T>(method, getSendData, keyProvider, tokenProvider, stackCount + 1, args);
				}

				throw;
			}

			// An empty reply yields default(T) without decrypting.
			if (data.Length == 0)
				return default(T);

			return GetResponse<T>(data, encryption);
		}

		static MethodInfo ResolveServiceMethod(string methodName)
		{
			var contractType = typeof(TService);
			// Type.GetMethod on an interface does not search inherited interfaces, so those are
			// tried next and the first match wins.
			var method = contractType.GetMethod(methodName);
			if (method == null && contractType.IsInterface)
			{
				method = contractType.GetInterfaces()
					.Select(x => x.GetMethod(methodName))
					.FirstOrDefault(x => x != null);
			}
			return method;
		}

		static T GetResponse<T>(byte[] buffer, Encryption encryption)
		{
			return RelayHelper.DecompressDecryptAndDeserialize<T>(buffer, 0, encryption);
		}

		public IBinaryLinkResponse Respond(byte[] inbuffer)
		{
			int serviceId;
			string keyId;
			int datastart;
			int datalen;
			RelayHelper.Unpack(inbuffer, out serviceId, out keyId, out datastart, out datalen);

			Guid encryptionKey = Guid.Empty;
			try
			{
				// A failed key lookup is reported as EncryptionError, carrying the key id, the
				// service type and the exception text.
				encryptionKey = _keyProvider.GetEncryptionKey(keyId);
			}
			catch (Exception ee)
			{
				return new BinaryLinkResponse 
				{
					ErrorMessage = "Could not acquire encryption key by id {" + keyId + "}. Service: {" + typeof(TService).FullName + "}. Inner exception: " + ee.ToString(),
					ResponseType = BinaryLinkResponseType.EncryptionError
				};
			}

			var encryption = new Encryption(EncryptionAlgorithm, encryptionKey);
			CommandData commandData;
			try
			{
				// A wrong key can still leave valid padding now and then; the unreadable command
				// that results is a decryption error too.
				commandData = RelayHelper.GetCommandData(encryption.Decrypt(inbuffer, datastart, datalen), 0);
			}
			catch
			{
				// When the command can't be read, a key id containing '@' is passed to the
				// service's Logon with an empty second argument. Errors there are only logged, so
				// the decryption error is still returned.
				if (keyId.Contains("@"))
				{
					try
					{
						var webServiceWithLogon = _serviceInstance as IWideAuthenticationService;
						if (webServiceWithLogon != null)
						{
							webServiceWithLogon.Logon(keyId, "");
						}
					}
					catch (Exception ee)
					{
						_logger.Error($"Logon loggning failed", ee);
					}
				}

				return new BinaryLinkResponse
				{
					ErrorMessage = "Error in decryption",
					ResponseType = BinaryLinkResponseType.EncryptionError
				};
			}

			// A token the manager rejects yields AuthenticationFail, which CallServiceRecursive
			// answers with a token refresh and a retry.
			if (_tokenContextManager.TryRegisterCurrent(commandData.AuthenticationToken))
			{
				try
				{
					var method = ResolveServiceMethod(commandData.MethodName);
					if (method == null)
					{
						return new BinaryLinkResponse { ErrorMessage = "Unknown method " + commandData.MethodName, ResponseType = BinaryLinkResponseType.ServiceException };
					}
					var returndata = method.Invoke(_serviceInstance,
						RelayHelper.ResolveArgumentTypes(commandData.ArgumentData, method.GetParameters().Select(x => x.ParameterType).ToArray()));

					// The result is encrypted with the same key the request used, which the caller
					// already holds.
					var binarydata = RelayHelper.SerializeEncryptAndCompress(returndata, encryption);
					return new BinaryLinkResponse { Data = binarydata, ResponseType = BinaryLinkResponseType.Success };
				}
				catch
				{
					throw;
				}
				finally
				{
					// Unregistering in finally undoes the token registration even when the invoked
					// method throws.
					_tokenContextManager.UnregisterCurrent();
				}
			}

			return new BinaryLinkResponse
			{
				ErrorMessage = "Could not verify token, or token is out of date",
				ResponseType = BinaryLinkResponseType.AuthenticationFail
			};
		}
	}
}
