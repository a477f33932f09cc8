/*
 * Holds the notifications sub-resource for the smart gateway path. It is built once in the
 * constructor with the same ApiClient, so requests made through it use that client's token,
 * handler and settings.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Resources.Organization.Gateways.Smart.Notifications;
namespace Melvimex.Communication.Api.Resources.Organization.Gateways.Smart {
public class SmartResourceType {
	private readonly ApiClient proxy;
	public NotificationsResourceType Notifications { get; private set; }
	internal SmartResourceType(ApiClient proxy) { 
		this.proxy = proxy;
		Notifications = new NotificationsResourceType (proxy);
	}
	public String Url { get { return "organization/gateways/smart" ; }}
}}
