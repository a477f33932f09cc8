/*
 * Downloads the unsupported-versions JSON over HTTP with the configured user agent, decodes it as
 * UTF-8 and deserializes it into UnsupportedVersionsDTO. Every call downloads again;
 * UnsupportedVersionsProvider limits how often it is called.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Configuration;
using Melvimex.Internal.Support.DTO;
using Melvimex.Internal.Support.Exception;
using Melvimex.Internal.Support.Loader.Contracts;

namespace Melvimex.Internal.Support.Loader
{
    public class UnsupportedVersionsLoader : IUnsupportedVersionsLoader
    {
        public async Task<UnsupportedVersionsDTO> Load()
        {
            using (var webClient = new WebClient())
            {
                webClient.Headers.Add("User-Agent", SystemConfigurationManager.Instance.Get().MelvimexUserAgent);

                if (!Uri.TryCreate(
                    "https://downloads.example/officeplugin/kill_v2.json",
                    UriKind.RelativeOrAbsolute,
                    out var uri))
                {
                    throw new UnsupportedVersionsRetrievalException();
                }

                // Any failure while downloading, decoding or deserializing is wrapped in
                // UnsupportedVersionsRetrievalException. That is the type the provider catches in
                // order to fall back to its last data.
                try
                {
                    var fileContent = await webClient.DownloadDataTaskAsync(uri);
                    var contentString = Encoding.UTF8.GetString(fileContent);
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<UnsupportedVersionsDTO>(contentString);
                }
                catch (System.Exception ex)
                {
                    throw new UnsupportedVersionsRetrievalException(ex);
                }
            }
        }
    }
}
