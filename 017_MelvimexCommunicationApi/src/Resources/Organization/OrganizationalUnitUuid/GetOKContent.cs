/*
 * Holds the JSON body of a successful organizational-unit read. GetResponse deserializes a reply
 * into this type only when the status is 200. Each JSON key maps to a property through its
 * JsonProperty name, and each property has a static validator beside it. Validate checks only the
 * five fields whose validator ends with a true argument. These are also the only fields without
 * NullValueHandling.Ignore.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// The validators are static, so one validator object serves every instance and every call
        /// to Validate.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorNumber Accounts_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(null, null, false, 0, false, true);

        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

        public static Melvimex.Communication.Api.Base.ValidatorBase IsDefault_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);

        public static Melvimex.Communication.Api.Base.ValidatorString Logo_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);

        public static Melvimex.Communication.Api.Base.ValidatorString Name_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

        public static Melvimex.Communication.Api.Base.ValidatorBase PrimaryBusinessContact_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        public static Melvimex.Communication.Api.Base.ValidatorString CurrentBranding_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

        public static Melvimex.Communication.Api.Base.ValidatorString ScimIdentifier_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);

        [JsonProperty("accounts")]
        public long Accounts { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET skip a null logo, so the property keeps its
        /// default null.
        /// </summary>
        [JsonProperty("logo", NullValueHandling = NullValueHandling.Ignore)]
        public string Logo { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Like Logo and ScimIdentifier, this optional field has a validator built with false and
        /// is not checked in Validate.
        /// </summary>
        [JsonProperty("primaryBusinessContact", NullValueHandling = NullValueHandling.Ignore)]
        public Melvimex.Communication.Api.Models.EntityPrimaryBusinessContact PrimaryBusinessContact { get; set; }

        [JsonProperty("currentBranding")]
        public string CurrentBranding { get; set; }

        [JsonProperty("scimIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public string ScimIdentifier { get; set; }

        public bool Validate()
        {
            // The && chain stops at the first false. If Id fails, for example, Name and
            // CurrentBranding are never checked. Logo, PrimaryBusinessContact and ScimIdentifier
            // are not part of the result.
            return Accounts_Validator.Validate(this.Accounts) && Id_Validator.Validate(Id) && IsDefault_Validator.Validate(IsDefault) && Name_Validator.Validate(Name) && CurrentBranding_Validator.Validate(CurrentBranding);
        }
    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
