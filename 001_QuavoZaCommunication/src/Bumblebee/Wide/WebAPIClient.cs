/*
 * Keeps a base address and creates HttpClient instances that use it. Subclasses can override
 * InitClient to configure the client differently.
 */
using System;
using System.Net.Http;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class WebAPIClient
    {
        private Uri _baseUri;
        public WebAPIClient(Uri baseUri)
        {
            this._baseUri = baseUri;
        }

        protected virtual HttpClient InitClient()
        {
            return new HttpClient() { BaseAddress = _baseUri };
        }
    }
}
