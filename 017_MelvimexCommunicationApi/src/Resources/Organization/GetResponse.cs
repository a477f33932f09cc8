/*
 * Turns the body of a successful GET on the organization endpoint into a typed settings object.
 * OrganizationResourceType.Get returns a GetResponse that holds only the raw status, headers and
 * content. The Content property parses the body on its first read when the status is 200, then
 * caches the result. GetOKContent maps the JSON fields through Json.NET attributes, and its
 * Validate method checks the fields marked as required through static validator instances.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization
{
	public class GetOKContent : ResponseContent
    {
        [JsonProperty("brandings")]
        public ICollection<string> Brandings { get; set; }
        
        /// <summary>
        /// This bool is not nullable, so if the JSON has no such field it stays false. The nullable
        /// bool? properties below stay null in that case instead, which lets a caller tell an
        /// absent value from false.
        /// </summary>
        [JsonProperty("canInviteAccounts")]
        public bool CanInviteAccounts { get; set; }
        
        [JsonProperty("currentBranding")]
        public string CurrentBranding { get; set; }
        
        /// <summary>
        /// NullValueHandling.Ignore omits the field when the value is null on serialization and
        /// skips a JSON null on deserialization. Fields without it are written even when null.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
        
        [JsonProperty("isInboundDirectDeliveryEnabled")]
        public bool IsInboundDirectDeliveryEnabled { get; set; }
        
        [JsonProperty("isViaSubmissionEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsViaSubmissionEnabled { get; set; }
        
        [JsonProperty("logo", NullValueHandling = NullValueHandling.Ignore)]
        public string Logo { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("ntaCompliantSending", NullValueHandling = NullValueHandling.Ignore)]
        public bool? NtaCompliantSending { get; set; }
        
        [JsonProperty("organizationalUnits", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<EntityOrganizationalUnit> OrganizationalUnits { get; set; }
        
        [JsonProperty("primaryBusinessContact", NullValueHandling = NullValueHandling.Ignore)]
        public EntityPrimaryBusinessContact PrimaryBusinessContact { get; set; }
        
        [JsonProperty("showRealSenderDefault")]
        public bool ShowRealSenderDefault { get; set; }
        
        [JsonProperty("hideNewAccountPassword", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HideNewAccountPassword { get; set; }
        
        [JsonProperty("useRbacAdminRoles", NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseRbacAdminRoles { get; set; }
        

        /// <summary>
        /// The &amp;&amp; chain stops at the first validator that fails. Only the six properties
        /// whose validators are built with true as the last argument are checked here. Optional
        /// fields such as Id or Logo are never passed to their validators.
        /// </summary>
        public bool Validate()
        {
            return Brandings_Validator.Validate(Brandings)
				&& CanInviteAccounts_Validator.Validate(CanInviteAccounts)
				&& CurrentBranding_Validator.Validate(CurrentBranding)
				&& IsInboundDirectDeliveryEnabled_Validator.Validate(IsInboundDirectDeliveryEnabled)
				&& Name_Validator.Validate(Name)
				&& ShowRealSenderDefault_Validator.Validate(ShowRealSenderDefault)
				;
        }

        /// <summary>
        /// These validators are static and shared by every instance. Their constructor arguments
        /// are interpreted by the validator classes, not by this type.
        /// </summary>
        public static ValidatorArray Brandings_Validator = new ValidatorArray(null, 1, true, true);
        public static ValidatorBase CanInviteAccounts_Validator = new ValidatorBase(true);
        public static ValidatorString CurrentBranding_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase IsInboundDirectDeliveryEnabled_Validator = new ValidatorBase(true);
        public static ValidatorBase IsViaSubmissionEnabled_Validator = new ValidatorBase(false);
        public static ValidatorString Logo_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);
        public static ValidatorBase NtaCompliantSending_Validator = new ValidatorBase(false);
        public static ValidatorArray OrganizationalUnits_Validator = new ValidatorArray(null, null, true, false);
        public static ValidatorBase PrimaryBusinessContact_Validator = new ValidatorBase(false);
        public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(true);
        public static ValidatorBase HideNewAccountPassword_Validator = new ValidatorBase(false);
        public static ValidatorBase UseRbacAdminRoles_Validator = new ValidatorBase(false);
    }
    
	public class GetResponse : Response
    {
        /// <summary>
        /// Cache for the parsed body. It stays null for any status other than 200, so those
        /// statuses are re-checked on every read.
        /// </summary>
        private ResponseContent _typedContent = null;

        /// <summary>
        /// Later reads return the cached object without touching RawContent again. That matters
        /// because an HTTP content stream may not be readable a second time.
        /// </summary>
        public override ResponseContent Content {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                // 200 OK is the only status with a body type. A 404 or 500, for example, falls
                // through and Content returns null.
                switch(StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body has been read and deserialized
                        // through the System.Net.Http.Formatting formatters. A malformed body
                        // raises its exception from this property getter.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            }
        }
        
        /// <summary>
        /// The as cast returns null rather than throwing when Content is null, so a caller must
        /// check StatusCode or test for null before using it.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }
        	}




}
