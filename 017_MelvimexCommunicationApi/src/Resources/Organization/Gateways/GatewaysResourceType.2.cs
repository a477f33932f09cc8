/*
 * Exposes the smart gateway sub-resource under the organization gateways path. The constructor
 * builds it once with the same ApiClient, so it shares that client's token and settings.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Resources.Organization.Gateways.Smart;
namespace Melvimex.Communication.Api.Resources.Organization.Gateways {
public class GatewaysResourceType {
	private readonly ApiClient proxy;
	public SmartResourceType Smart { get; private set; }
	internal GatewaysResourceType(ApiClient proxy) { 
		this.proxy = proxy;
		Smart = new SmartResourceType (proxy);
	}
	public String Url { get { return "organization/gateways" ; }}
}}
