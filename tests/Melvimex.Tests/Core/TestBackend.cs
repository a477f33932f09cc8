using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common.Types;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;

namespace Melvimex.Tests.Core
{
    /// <summary>
    /// A listener on localhost that plays the backend, and an API service that sends each request once
    /// through a real API client to it.
    /// </summary>
    internal sealed class TestBackend : IApiService, IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpClient _http;

        public TestBackend()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var baseAddress = new Uri($"http://localhost:{port}/api/");
            _listener.Prefixes.Add(baseAddress.ToString());
            _listener.Start();
            _http = new HttpClient { BaseAddress = baseAddress };
        }

        public string Method { get; private set; }
        public string Path { get; private set; }
        public string Body { get; private set; }

        public async Task Answer(HttpStatusCode status, string json)
        {
            var context = await _listener.GetContextAsync();
            Method = context.Request.HttpMethod;
            Path = context.Request.Url.AbsolutePath;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                Body = await reader.ReadToEndAsync();
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction) where T : Response => requestAction(new ApiClient(_http));

        public async Task<RequestResult<T>> Request<T>(RequestClaim<T> requestClaim) where T : Response => new RequestResult<T>(await Request(requestClaim.RequestAction));

        public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner) where T : Response => Request(requestAction, new Token("eyJa.eyJb.sig", TimeSpan.FromHours(1)));

        public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, Token accessToken) where T : Response
        {
            var client = new ApiClient(_http) { OAuthAccessToken = accessToken.Value };
            return requestAction(client);
        }

        public void Dispose()
        {
            _http.Dispose();
            _listener.Close();
        }
    }

    internal sealed class TestLogger : Melvimex.Common.Interfaces.ILogger
    {
        public void LogError(string message, Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
        public void LogException(Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
        public void LogMessage(string message, ELogLevel level, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
    }
}
