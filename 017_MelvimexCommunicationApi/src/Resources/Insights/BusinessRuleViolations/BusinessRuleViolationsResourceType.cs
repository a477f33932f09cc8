/*
 * Groups the business-rule-violation insight endpoints. The constructor builds the secured and
 * by-violation resources over the same ApiClient, and Url returns the fixed relative path that
 * both child paths extend.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations
{
	public class BusinessRuleViolationsResourceType
	{
		private readonly ApiClient proxy;
		
		public Secured.SecuredResourceType Secured { get; private set; }
		public ByViolation.ByViolationResourceType ByViolation { get; private set; }

		internal BusinessRuleViolationsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Secured = new Secured.SecuredResourceType(proxy);
			this.ByViolation = new ByViolation.ByViolationResourceType(proxy);
		}
		
		public string Url
		{
			get
			{
				var path = "insights/business_rule_violations";
				
				return path;
			}
		}
	}
}
