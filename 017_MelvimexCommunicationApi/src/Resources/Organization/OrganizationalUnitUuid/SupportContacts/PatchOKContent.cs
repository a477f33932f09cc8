/*
 * Holds the 200 body returned by the support-contacts PATCH, with the same four optional fields as
 * the GET reply. Validate returns true for every instance without reading any property.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.SupportContacts
{
    /// <summary>
    /// Status: 200
    /// </summary>
    public class PatchOKContent : ResponseContent
    {
		[JsonProperty("canNotifySender", NullValueHandling = NullValueHandling.Ignore)]
	    public bool? CanNotifySender { get; set; }
		[JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Ignore)]
		public string Phonenumber { get; set; }
		[JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
		public string Url { get; set; }
		[JsonProperty("emailContact", NullValueHandling = NullValueHandling.Ignore)]
		public string EmailContact { get; set; }

	    public bool Validate()
		{

		    return true;
		}

		#region static validators
		public static ValidatorBase CanNotifySender_Validator = new ValidatorBase(false);
		    public static ValidatorString Phonenumber_Validator = new ValidatorString(255, null, null, false);
		    public static ValidatorString Url_Validator = new ValidatorString(null, null, null, false);
		    public static ValidatorString EmailContact_Validator = new ValidatorString(255, null, "^([!#-'*+\\/-9=?A-Z^-~-]+(\\.[!#-'*+\\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$", false);
		    #endregion
    }
} // end namespace
