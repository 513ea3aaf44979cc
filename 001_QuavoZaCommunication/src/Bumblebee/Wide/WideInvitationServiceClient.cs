/*
 * Client for the invitation service. Every call goes through a SecureServiceRelay for service id
 * 1376. Each method wraps its interface call in a lambda and passes getSendData as the transport
 * from request bytes to reply bytes. Each call also passes the key provider and token provider
 * kept at construction.
 */
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;


namespace QuavoZa.Communication.Bumblebee.Wide
{
	public class WideInvitationServiceClient:IWideInvitationService
	{
		public const int SECURE_SERVICE_ID=1376;
		static TimeSpan CALL_TIMEOUT=TimeSpan.FromSeconds(31.0);

		IBinaryLink _link;
		Uri _uri;
		Guid _clientId;
		/// <summary>
		/// Passed to the relay on each call rather than when the relay is built. The same holds for
		/// the token provider below.
		/// </summary>
		IEncryptionKeyProvider _keyProvider;
		IAuthenticationTokenProvider _tokenProvider;

		public WideInvitationServiceClient(IBinaryLink link,Uri uri,Guid clientId,IEncryptionKeyProvider keyProvider,IAuthenticationTokenProvider tokenProvider)
		{
			_uri=uri;
			_clientId=clientId;
			this._link=link;
			relay=new SecureServiceRelay<IWideInvitationService>(SECURE_SERVICE_ID);
			_keyProvider=keyProvider;
			_tokenProvider=tokenProvider;
		}

		SecureServiceRelay<IWideInvitationService> relay;

		/// <summary>
		/// Same shape as in the open clients: fixed link, uri, 31-second timeout and client id for
		/// each call.
		/// </summary>
		byte[] getSendData(byte[] buffer)
		{
			return RelayHelper.TryGetSendData(_link,_uri,CALL_TIMEOUT,_clientId,buffer,raiseIfNetworkError:true);
		}

		public TryResult<WideResponseMessage > Uninvite(string systemKey,string systemUserId,LanguageEnum msgLanguage)
		{
			return relay.CallService(x=>x.Uninvite(systemKey,systemUserId,msgLanguage),x=>getSendData(x),_keyProvider,_tokenProvider);
		}

		public TryResult<WideResponseMessage > Invite(string systemKey,IEnumerable <InviteData > inviteData,LanguageEnum msgLanguage)
		{
			return relay.CallService(x=>x.Invite(systemKey,inviteData,msgLanguage),x=>getSendData(x),_keyProvider,_tokenProvider);
		}

		/// <summary>
		/// Unlike the other methods here, this one carries a plain string in its TryResult rather
		/// than a WideResponseMessage.
		/// </summary>
		public TryResult<string > GetLimitedDomainSuffix(string systemKey)
		{
			return relay.CallService(x=>x.GetLimitedDomainSuffix(systemKey),x=>getSendData(x),_keyProvider,_tokenProvider);
		}

		public TryResult<WideResponseMessage > ValidateLimitedUsername(string systemKey,string username,LanguageEnum msgLanguage)
		{
			return relay.CallService(x=>x.ValidateLimitedUsername(systemKey,username,msgLanguage),x=>getSendData(x),_keyProvider,_tokenProvider);
		}

		public TryResult<WideResponseMessage > GetInviteStatus(string systemKey,string systemUserId)
		{
			return relay.CallService(x=>x.GetInviteStatus(systemKey,systemUserId),x=>getSendData(x),_keyProvider,_tokenProvider);
		}

	}

}
