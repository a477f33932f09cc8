/*
 * Request body for the support-contacts PATCH, serialized to JSON by
 * SupportContactsResourceType.Patch. Validate returns true for every instance without reading any
 * property, so the OnValidationError hook in Patch is not triggered by this type.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.SupportContacts;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.SupportContacts {
  /// <summary>
  /// Request body of resource: (Method: Patch, Url: organization/{organizational_unit_uuid}/support_contacts)
  /// </summary>
  public class PatchRequestParameter {
		/// <summary>
		/// NullValueHandling.Ignore drops unset properties from the serialized body. With only
		/// Phonenumber set to "123", the JSON is just {"phonenumber":"123"}.
		/// </summary>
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
	/// <summary>
	/// Mirrors PatchOKContent: the phone and email validators are built with 255 as the first
	/// argument.
	/// </summary>
	public static ValidatorString Phonenumber_Validator = new ValidatorString(255, null, null, false);
	public static ValidatorString Url_Validator = new ValidatorString(null, null, null, false);
	public static ValidatorString EmailContact_Validator = new ValidatorString(255, null, "^([!#-'*+\\/-9=?A-Z^-~-]+(\\.[!#-'*+\\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$", false);
	#endregion
    }
} // end namespace
