/*
 * Groups the three stats/usage endpoints and sends no requests itself. The constructor creates the
 * Accounts, Percentages and TimeSeries resources once, each holding the same ApiClient, so they
 * share its HttpClient, access token and cancellation factory.
 */
namespace Melvimex.Communication.Api.Resources.Stats.Usage
{
    using System.Net.Http;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Authentication;
    using Base.Serialization;
    
    /// <summary>
	/// Usage
	/// </summary>
	public class UsageResourceType
    {
        private readonly ApiClient proxy;

		public Accounts.AccountsResourceType Accounts { get; private set; }

		public Percentages.PercentagesResourceType Percentages { get; private set; }

		public TimeSeries.TimeSeriesResourceType TimeSeries { get; private set; }

        internal UsageResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			this.Accounts = new Accounts.AccountsResourceType(proxy);
			this.Percentages = new Percentages.PercentagesResourceType(proxy);
			this.TimeSeries = new TimeSeries.TimeSeriesResourceType(proxy);
        }

		public string Url
		{
			get
			{
				return "stats/usage";
			}
		}

        
    }
}
