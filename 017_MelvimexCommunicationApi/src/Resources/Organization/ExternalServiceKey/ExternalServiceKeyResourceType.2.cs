/*
 * Groups the three sub-resources under the external service key path so callers reach them as
 * properties of one object. The constructor builds each child once and hands every one the same
 * ApiClient, so they share its token, client and settings. The setters are private, so the
 * children stay fixed for this object's lifetime.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.Access;
using Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials;
using Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey;
namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey {
public class ExternalServiceKeyResourceType {
	private readonly ApiClient proxy;
	public AccessResourceType Access { get; private set; }
	public ExternalAccountCredentialsResourceType ExternalAccountCredentials { get; private set; }
	public GSuiteServiceAccountKeyResourceType GSuiteServiceAccountKey { get; private set; }
	internal ExternalServiceKeyResourceType(ApiClient proxy) { 
		this.proxy = proxy;
		Access = new AccessResourceType (proxy);
		ExternalAccountCredentials = new ExternalAccountCredentialsResourceType (proxy);
		GSuiteServiceAccountKey = new GSuiteServiceAccountKeyResourceType (proxy);
	}
	public String Url { get { return "organization/external_service_key" ; }}
}}
