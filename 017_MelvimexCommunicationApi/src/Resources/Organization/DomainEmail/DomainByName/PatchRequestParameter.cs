using Newtonsoft.Json;

using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail.DomainByName
{
	/// <summary>
	/// >Request parameter object schema
	/// </summary>
	public class PatchRequestParameter
	{
		/// <summary>
		///  Set inbound direct delivery for domain email to enabled or disabled - data type: boolean
		/// </summary>
		[JsonProperty("isInboundDirectDeliveryActive", NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsInboundDirectDeliveryActive { get; set; }

		

		public static ValidatorBase IsInboundDirectDeliveryActive_Validator = new ValidatorBase(true);

		/// <summary>
		/// Patch calls this only when OnValidationError is set. A false result is reported there
		/// but does not stop the request.
		/// </summary>
		public bool Validate()
		{
			var isValid = true;

			return isValid;
		}
	}
}
