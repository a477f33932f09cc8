/*
 * Groups the one-time-password and SMS setup resources under one parent and hands both the same
 * ApiClient, so a token or callback set on the client applies to calls from either.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup
{
	public class SetupResourceType
	{
		private readonly ApiClient proxy;
		public global::Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.OnetimepasswordResourceType Onetimepassword { get; private set; }
		public global::Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.SmsResourceType Sms { get; private set; }
		/// <summary>
		/// Children are built once, in the constructor, and their setters are private, so the
		/// references do not change afterwards.
		/// </summary>
		internal SetupResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			Onetimepassword = new global::Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.OnetimepasswordResourceType(proxy);
			Sms = new global::Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.SmsResourceType(proxy);
		}

		public string Url { get { return "authentication/multifactor/setup"; } }
	}
}
