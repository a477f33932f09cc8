/*
 * Data types for a patch call on the organization resource: PatchRequestParameter holds the fields
 * a caller may send, PatchResponse wraps the HTTP result, and PatchOKContent is the organization
 * record parsed from a 200 body. PatchResponse.Content reads the raw body only on first access and
 * only for status OK, then caches the parsed PatchOKContent in a private field. ContentOK is that
 * same object cast to the typed class. Each model keeps one static validator per property, built
 * once and shared by all instances, and PatchOKContent.Validate combines several of them into one
 * result.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization
{
    public class PatchResponse : Response
    {
        #region Fields

        /// <summary>
        /// Null until an OK body has been parsed; once set, Content returns it without touching
        /// RawContent again.
        /// </summary>
        private ResponseContent _typedContent;

        #endregion

        #region Properties

        public override ResponseContent Content
        {
            get
            {
                // A cached non-null value short-circuits the switch, so a successful parse happens
                // once per response object.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                // Only 200 OK has a typed body. For any other status _typedContent stays null, so
                // Content returns null and each later access runs this switch again without
                // reading the body.
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // ReadAsAsync deserializes the body into PatchOKContent, and
                        // GetAwaiter().GetResult() blocks so that a property getter can return the
                        // parsed object. A deserialization error surfaces here as the original
                        // exception rather than wrapped in an AggregateException.
                        _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    default:
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the status is not OK, because casting a null
        /// Content with "as" yields null.
        /// </summary>
        public virtual PatchOKContent ContentOK { get { return Content as PatchOKContent; } }

        #endregion
    }

    public class PatchRequestParameter
    {
        #region Static validators

        /// <summary>
        /// Static, so one validator instance per property serves every PatchRequestParameter.
        /// </summary>
        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);

        public static ValidatorString CurrentBranding_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorBase PrimaryBusinessContact_Validator = new ValidatorBase(true);

        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(true);

        public static ValidatorBase NtaCompliantSending_Validator = new ValidatorBase(true);

        #endregion

        #region Properties and setters

        /// <summary>
        /// NullValueHandling.Include makes Json.NET write an unset property as an explicit null
        /// instead of omitting it, and all five properties here carry it. For example, a parameter
        /// with only Name = "Sales" serializes as name "Sales" plus currentBranding,
        /// primaryBusinessContact, showRealSenderDefault and ntaCompliantSending, each as null.
        /// </summary>
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Include)]
        
        public string Name { get; set; }

        [JsonProperty(PropertyName = "currentBranding", NullValueHandling = NullValueHandling.Include)]
        public string CurrentBranding { get; set; }

        [JsonProperty(PropertyName = "primaryBusinessContact", NullValueHandling = NullValueHandling.Include)]
        public EntityPrimaryBusinessContact PrimaryBusinessContact { get; set; }

        /// <summary>
        /// A nullable bool lets the body carry true, false or null; a plain bool would be written
        /// as false whenever it is left unset.
        /// </summary>
        [JsonProperty(PropertyName = "showRealSenderDefault", NullValueHandling = NullValueHandling.Include)]
        public bool? ShowRealSenderDefault { get; set; }

        [JsonProperty(PropertyName = "ntaCompliantSending", NullValueHandling = NullValueHandling.Include)]
        public bool? NtaCompliantSending { get; set; }

        #endregion

        #region Methods

        public bool Validate()
        {
            return true;
        }

        #endregion
    }

    /// <summary>
    /// The organization state parsed from an OK body by PatchResponse.Content.
    /// </summary>
    public class PatchOKContent : ResponseContent
    {
        #region Static validators
        public static ValidatorArray Brandings_Validator = new ValidatorArray(null, 1, true, true);

        public static ValidatorBase CanInviteAccounts_Validator = new ValidatorBase(false);

        public static ValidatorString CurrentBranding_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorBase IsInboundDirectDeliveryEnabled_Validator = new ValidatorBase(false);

        public static ValidatorBase IsViaSubmissionEnabled_Validator = new ValidatorBase(true);

        public static ValidatorString Logo_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, false);

        public static ValidatorBase NtaCompliantSending_Validator = new ValidatorBase(true);

        public static ValidatorArray OrganizationalUnits_Validator = new ValidatorArray(null, null, true, false);

        public static ValidatorBase PrimaryBusinessContact_Validator = new ValidatorBase(true);

        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(false);

        public static ValidatorBase HideNewAccountPassword_Validator = new ValidatorBase(true);

        public static ValidatorBase UseRbacAdminRoles_Validator = new ValidatorBase(true);
        #endregion

        #region Properties and setters

        [JsonProperty(PropertyName = "brandings")]
        public ICollection<string> Brandings { get; set; }

        /// <summary>
        /// CanInviteAccounts, IsInboundDirectDeliveryEnabled and ShowRealSenderDefault are plain
        /// bools, so a member missing from the JSON leaves them false. The bool? members, such as
        /// IsViaSubmissionEnabled, stay null instead, which keeps "absent" apart from false.
        /// </summary>
        [JsonProperty(PropertyName = "canInviteAccounts")]
        public bool CanInviteAccounts { get; set; }

        [JsonProperty(PropertyName = "currentBranding")]
        public string CurrentBranding { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Include)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "isInboundDirectDeliveryEnabled")]
        public bool IsInboundDirectDeliveryEnabled { get; set; }

        [JsonProperty(PropertyName = "isViaSubmissionEnabled", NullValueHandling = NullValueHandling.Include)]
        public bool? IsViaSubmissionEnabled { get; set; }

        [JsonProperty(PropertyName = "logo", NullValueHandling = NullValueHandling.Include)]
        public string Logo { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "ntaCompliantSending", NullValueHandling = NullValueHandling.Include)]
        public bool? NtaCompliantSending { get; set; }

        /// <summary>
        /// Null when the JSON has no organizationalUnits member; an empty JSON array gives an empty
        /// collection instead.
        /// </summary>
        [JsonProperty(PropertyName = "organizationalUnits", NullValueHandling = NullValueHandling.Include)]
        public ICollection<EntityOrganizationalUnit> OrganizationalUnits { get; set; }

        [JsonProperty(PropertyName = "primaryBusinessContact", NullValueHandling = NullValueHandling.Include)]
        public EntityPrimaryBusinessContact PrimaryBusinessContact { get; set; }

        [JsonProperty(PropertyName = "showRealSenderDefault")]
        public bool ShowRealSenderDefault { get; set; }


        [JsonProperty(PropertyName = "hideNewAccountPassword", NullValueHandling = NullValueHandling.Include)]
        public bool? HideNewAccountPassword { get; set; }

        [JsonProperty(PropertyName = "useRbacAdminRoles", NullValueHandling = NullValueHandling.Include)]
        public bool? UseRbacAdminRoles { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Checks exactly the six properties named below, joined with &amp;&amp;. Evaluation stops
        /// at the first failing validator, and the single bool does not say which property failed.
        /// </summary>
        public bool Validate()
        {
            return
                Brandings_Validator.Validate(Brandings) &&
                CanInviteAccounts_Validator.Validate(CanInviteAccounts) &&
                CurrentBranding_Validator.Validate(CurrentBranding) &&
                IsInboundDirectDeliveryEnabled_Validator.Validate(IsInboundDirectDeliveryEnabled) &&
                Name_Validator.Validate(Name) &&
                ShowRealSenderDefault_Validator.Validate(ShowRealSenderDefault);
        }
        #endregion
    }
}
