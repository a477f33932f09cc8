/*
 * Groups the insights sub-resources under one object. The constructor hands the same ApiClient to
 * each of the six child resource types, so every child sends its requests through that one shared
 * client.
 */
using System;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Insights
{
	/// <summary>
	/// Extensions to the Resource Type class that allows invocation of resources ...
	/// </summary>
	public class InsightsResourceType
	{
		/// <summary>
		/// The client given to the constructor. The same instance is passed on to each child
		/// property below.
		/// </summary>
		private readonly ApiClient proxy;
		public Melvimex.Communication.Api.Resources.Insights.Download.DownloadResourceType Download { get; private set; }
		public Melvimex.Communication.Api.Resources.Insights.Kpis.KpisResourceType Kpis { get; private set; }
		public Melvimex.Communication.Api.Resources.Insights.SenderStatistics.SenderStatisticsResourceType SenderStatistics { get; private set; }
		public Melvimex.Communication.Api.Resources.Insights.RecipientSecurity.RecipientSecurityResourceType RecipientSecurity { get; private set; }
		public Melvimex.Communication.Api.Resources.Insights.MelvimexMessages.MelvimexMessagesResourceType MelvimexMessages { get; private set; }
		public Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations.BusinessRuleViolationsResourceType BusinessRuleViolations { get; private set; }
		/// <summary>
		/// A null proxy is stored and passed on unchecked here. A child such as the messages
		/// resource would then throw only when it first reads the client's token.
		/// </summary>
		internal InsightsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			// Children are built eagerly, once. Their setters are private, so each property keeps
			// the same instance for the life of this object.
			this.Download = new Melvimex.Communication.Api.Resources.Insights.Download.DownloadResourceType(proxy);
			this.Kpis = new Melvimex.Communication.Api.Resources.Insights.Kpis.KpisResourceType(proxy);
			this.SenderStatistics = new Melvimex.Communication.Api.Resources.Insights.SenderStatistics.SenderStatisticsResourceType(proxy);
			this.RecipientSecurity = new Melvimex.Communication.Api.Resources.Insights.RecipientSecurity.RecipientSecurityResourceType(proxy);
			this.MelvimexMessages = new Melvimex.Communication.Api.Resources.Insights.MelvimexMessages.MelvimexMessagesResourceType(proxy);
			this.BusinessRuleViolations = new Melvimex.Communication.Api.Resources.Insights.BusinessRuleViolations.BusinessRuleViolationsResourceType(proxy);
		}
		/// <summary>
		/// Relative path of this resource. Child paths such as "insights/melvimex_messages" repeat
		/// this segment as a literal prefix rather than being built from it.
		/// </summary>
		public string Url => "insights";

	}
}
