/*
 * Exposes the trusted devices sub-resource under the guest portal path. The constructor creates it
 * once and passes the shared ApiClient, so its calls carry the same token and configuration.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Resources.Organization.GuestPortal.TrustedDevices;
namespace Melvimex.Communication.Api.Resources.Organization.GuestPortal {
public class GuestPortalResourceType {
	private readonly ApiClient proxy;
	public TrustedDevicesResourceType TrustedDevices { get; private set; }
	internal GuestPortalResourceType(ApiClient proxy) { 
		this.proxy = proxy;
		TrustedDevices = new TrustedDevicesResourceType (proxy);
	}
	public String Url { get { return "organization/guest_portal" ; }}
}}
