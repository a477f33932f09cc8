/*
 * Groups the stats endpoints under the base path stats. It has no request methods of its own and
 * only builds the Usage child from the shared ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.Stats
{
    using System.Net.Http;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Authentication;
    using Base.Serialization;
    
    /// <summary>
	/// Stats
	/// </summary>
	public class StatsResourceType
    {
        private readonly ApiClient proxy;

		public Usage.UsageResourceType Usage { get; private set; }

        internal StatsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			this.Usage = new Usage.UsageResourceType(proxy);
        }

		public string Url
		{
			get
			{
				return "stats";
			}
		}

        
    }
}
