/*
 * Builds an HttpClient or WebClient that goes through a configured web proxy when ProxySettings
 * enable one. Null settings or a disabled proxy give a plain client, and a non-numeric port
 * throws. Unless the proxy is anonymous, the configured username and password are attached to it.
 */
using System;
using System.Net;
using System.Net.Http;

using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Proxy
{
    public static class ConnectionUtils
    {
        public static HttpClient GetProxyableHttpClient(this ProxySettings settings)
        {
            if (settings?.UseProxy == true)
            {
                var handler = new HttpClientHandler();
                // The port is stored as text, so "8080" works, while "" or "80a" throws before any
                // client is built.
                if (int.TryParse(settings.ProxyPort, out int port))
                {
                    handler.Proxy = new WebProxy(settings.ProxyAddress, port);
                }
                else
                {
                    throw new Exception("Proxy port number is not valid.");
                }
                if (!settings.UseAnonymousProxy)
                {
                    handler.Proxy.Credentials = new NetworkCredential(settings.ProxyUsername, settings.ProxyPassword);
                }
                return new HttpClient(handler);
            }
            else
            {
                return new HttpClient();
            }
        }
        
        public static WebClient GetProxyableWebClient(ProxySettings settings)
        {
            // Unlike the HttpClient path, the client is created before the port is checked, and a
            // bad port throws without returning it.
            var client = new WebClient();

            if (settings?.UseProxy == true)
            {
                if (int.TryParse(settings.ProxyPort, out int port))
                {
                    client.Proxy = new WebProxy(settings.ProxyAddress, port);
                }
                else
                {
                    throw new Exception("Proxy port number is not valid.");
                }
                if (!settings.UseAnonymousProxy)
                {
                    client.Proxy.Credentials = new NetworkCredential(settings.ProxyUsername, settings.ProxyPassword);
                }
            }

            return client;
        }
    }
}
