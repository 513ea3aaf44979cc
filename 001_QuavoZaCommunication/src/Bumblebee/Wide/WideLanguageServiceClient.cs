/*
 * Client for the open language service. Each call goes through an OpenServiceRelay for service id
 * 467, with getSendData as the transport. Unlike the user and invitation clients, its methods
 * return values directly, not wrapped in TryResult.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	public class WideLanguageServiceClient:IWideLanguageService
	{
		public const int OPEN_SERVICE_ID=467;
		static readonly TimeSpan CALL_TIMEOUT=TimeSpan.FromSeconds(31.0);

		IBinaryLink _link;
		Uri _uri;
		Guid _clientId;

		public WideLanguageServiceClient(IBinaryLink link,Uri uri,Guid clientId)
		{
			_uri=uri;
			this.remoteService=new OpenServiceRelay<IWideLanguageService>(OPEN_SERVICE_ID);
			_link=link;
			_clientId=clientId;
		}

		OpenServiceRelay<IWideLanguageService> remoteService;

		byte[] getSendData(byte[] buffer)
		{
			return RelayHelper.TryGetSendData(_link,_uri,CALL_TIMEOUT,_clientId,buffer,raiseIfNetworkError:true);
		}

		/// <summary>
		/// Returns the long and LanguageEnum pairs exactly as CallService yields them, with no
		/// filtering here.
		/// </summary>
		public IEnumerable <KeyValuePair <long,LanguageEnum >> GetSupportedLanguagesByVersion()
		{
			return remoteService.CallService(x=>x.GetSupportedLanguagesByVersion(),x=>getSendData(x));
		}

		public byte[] GetLatestLanguageResource(LanguageEnum lang)
		{
			return remoteService.CallService(x=>x.GetLatestLanguageResource(lang),x=>getSendData(x));
		}

	}

}
