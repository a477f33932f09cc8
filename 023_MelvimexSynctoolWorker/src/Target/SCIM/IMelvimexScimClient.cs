/*
 * HTTP client surface for SCIM requests: delete and get, and for patch, post and put both a JSON
 * form taking an IJsonSerializable model and a raw form taking an HttpContent factory. Every call
 * returns a task of HttpResponseMessage, and the client is disposable.
 */
using Microsoft.SystemForCrossDomainIdentityManagement;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Melvimex.Synctool.Worker.Target.SCIM
{
    interface IMelvimexScimClient : IDisposable
    {
        Task<HttpResponseMessage> DeleteAsync(string requestUri);
        Task<HttpResponseMessage> GetAsync(string requestUri);
        Task<HttpResponseMessage> PatchAsJsonAsync<TModel>(string requestUrl, TModel model) where TModel : IJsonSerializable;
        /// <summary>
        /// Content arrives as a Func&lt;HttpContent&gt;, so the body is produced on demand rather
        /// than passed ready-made.
        /// </summary>
        Task<HttpResponseMessage> PatchAsync(string requestUri, Func<HttpContent> content);
        Task<HttpResponseMessage> PostAsJsonAsync<TModel>(string requestUrl, TModel model) where TModel : IJsonSerializable;
        Task<HttpResponseMessage> PostAsync(string requestUri, Func<HttpContent> content);
        Task<HttpResponseMessage> PutAsJsonAsync<TModel>(string requestUrl, TModel model) where TModel : IJsonSerializable;
        Task<HttpResponseMessage> PutAsync(string requestUri, Func<HttpContent> content);
    }
}
