/*
 * Typed body of a 200 reply to the enabled-services POST: the stored entry with its id, names,
 * flags and mailbox, each paired with a static validator that Validate runs in declaration order.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices
{
    public class PostOKContent : ResponseContent
    {
        
        [JsonProperty("agbCode")]
        public string AgbCode { get; set; }
        public static ValidatorString AgbCode_Validator = new ValidatorString(null, null, null, true);
        
        [JsonProperty("autoUse")]
        public bool AutoUse { get; set; }
        public static ValidatorBase AutoUse_Validator = new ValidatorBase(true);
        
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
        public static ValidatorString DisplayName_Validator = new ValidatorString(null, null, null, true);
        
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        
        [JsonProperty("id")]
        public string Id { get; set; }
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        
        [JsonProperty("zorgmailMailbox")]
        public string ZorgmailMailbox { get; set; }
        public static ValidatorString ZorgmailMailbox_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

        /// <summary>
        /// Because &amp;&amp; short-circuits, the first failing field ends the checks and later
        /// validators are not called.
        /// </summary>
        public bool Validate()
        {
            var success = true;
            success = success && AgbCode_Validator.Validate(AgbCode);
            success = success && AutoUse_Validator.Validate(AutoUse);
            success = success && DisplayName_Validator.Validate(DisplayName);
            success = success && Enabled_Validator.Validate(Enabled);
            success = success && Id_Validator.Validate(Id);
            success = success && ZorgmailMailbox_Validator.Validate(ZorgmailMailbox);
            return success;
        }
    }
}
