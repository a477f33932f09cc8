/*
 * Supplies HttpClients for tracker posts; each is disposed after one post.
 */
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace Melvimex.Analytics;

public interface IHttpClientProvider
{
    HttpClient GetClient();
}
