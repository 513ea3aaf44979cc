/*
 * Client for the open user service. Each method passes its interface call, as a lambda, to an
 * OpenServiceRelay built for service id 688, along with getSendData as the function that turns
 * request bytes into reply bytes. No key or token provider is supplied, unlike the invitation
 * client.
 */
using System;
using System.Runtime.Serialization.Json;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	public class OpenWideUserServiceClient:IOpenWideUserService
	{
		public const int OPEN_SERVICE_ID=688;
		static readonly TimeSpan CALL_TIMEOUT=TimeSpan.FromSeconds(31.0);

		IBinaryLink _link;
		Uri _uri;
		Guid _clientId;

		public OpenWideUserServiceClient(IBinaryLink link,Uri uri,Guid clientId)
		{
			_uri=uri;
			this.remoteService=new OpenServiceRelay<IOpenWideUserService>(OPEN_SERVICE_ID);
			_link=link;
			_clientId=clientId;
		}

		OpenServiceRelay<IOpenWideUserService> remoteService;

		/// <summary>
		/// Shared transport for every call: the same link, uri, 31-second timeout and client id.
		/// </summary>
		byte[] getSendData(byte[] buffer)
		{
			return RelayHelper.TryGetSendData(_link,_uri,CALL_TIMEOUT,_clientId,buffer,raiseIfNetworkError:true);
		}

		public TryResult<WideResponseMessage > CheckAccountStatus(string username)
		{
			return remoteService.CallService(x=>x.CheckAccountStatus(username),x=>getSendData(x));
		}

		public TryResult<WideResponseMessage > ForgotPassword(string username,string machineName,string windowsUserName,string windowsDomain)
		{
			return remoteService.CallService(x=>x.ForgotPassword(username,machineName,windowsUserName,windowsDomain),x=>getSendData(x));
		}

		public TryResult<WideResponseMessage > IsUserSso(string username)
		{
			// Passing the method group gives the same function as the lambdas above.
			return remoteService.CallService(x=>x.IsUserSso(username),getSendData);
		}

	}

}
