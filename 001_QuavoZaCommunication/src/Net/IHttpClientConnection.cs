/*
 * Disposable HTTP connection that posts content asynchronously, counts the requests it has
 * performed and can be compared by URI and headers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QuavoZa.Communication.Net
{
	public interface IHttpClientConnection : System.IDisposable
	{
		Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content);
		bool EqualUriAndHeaders(Uri uri, Dictionary<String, String> headers);
		Int32 PerformedRequests { get; }
	}
}
