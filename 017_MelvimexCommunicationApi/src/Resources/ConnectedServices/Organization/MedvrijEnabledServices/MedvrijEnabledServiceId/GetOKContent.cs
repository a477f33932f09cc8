/*
 * Holds the body of a 200 reply for one Medvrij enabled service: its identifier, AGB code, display
 * name, two flags and a Zorgmail mailbox, each read from a camelCase JSON property. Every property
 * has its own static validator, and Validate combines them in declaration order with &&.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        public static Melvimex.Communication.Api.Base.ValidatorString AgbCode_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("agbCode")]
        public string AgbCode { get; set; }
		
        /// <summary>
        /// AutoUse is a plain bool, so a reply that leaves it out reads as false.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase AutoUse_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            true
        );
        [Newtonsoft.Json.JsonProperty("autoUse")]
        public bool AutoUse { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorString DisplayName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("displayName")]
        public string DisplayName { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorBase Enabled_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            true
        );
        [Newtonsoft.Json.JsonProperty("enabled")]
        public bool Enabled { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
        );
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorString ZorgmailMailbox_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            255,
            null,
            @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
            true
        );
        [Newtonsoft.Json.JsonProperty("zorgmailMailbox")]
        public string ZorgmailMailbox { get; set; }
		
        /// <summary>
        /// Short-circuit evaluation means the mailbox pattern runs only after the other five
        /// properties pass.
        /// </summary>
        public bool Validate()
        {
            return           AgbCode_Validator.Validate(this.AgbCode) &&  
            AutoUse_Validator.Validate(this.AutoUse) &&  
            DisplayName_Validator.Validate(this.DisplayName) &&  
            Enabled_Validator.Validate(this.Enabled) &&  
            Id_Validator.Validate(this.Id) &&  
            ZorgmailMailbox_Validator.Validate(this.ZorgmailMailbox);
        }
    }
}
