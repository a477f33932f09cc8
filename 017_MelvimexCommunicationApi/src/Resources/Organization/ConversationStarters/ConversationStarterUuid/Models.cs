/*
 * Holds the response types for calls on one conversation starter. DeleteResponse adds nothing to
 * Response. GetResponse is built by the uuid resource's Get with undecoded content; it turns a 200
 * body into a GetOKContent the first time Content is read and keeps the result. GetOKContent maps
 * the JSON fields of a conversation starter and carries static validators, of which Validate
 * combines three.
 */
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Organization.ConversationStarters;
namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters.ConversationStarterUuid
{
    /// <summary>
    /// Has no Content override, so callers get whatever the base Response provides for a delete.
    /// </summary>
    public class DeleteResponse : Response
    {
    }

    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Static, so one validator instance is shared by every GetOKContent.
        /// </summary>
        public static ValidatorString Description_Validator = new ValidatorString(255, null, null, true);

        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", false);

        public static ValidatorBase IsValidEmail_Validator = new ValidatorBase(false);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorString IntroductionText_Validator = new ValidatorString(4096, null, null, true);

        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, false);

        public static ValidatorBase IsPersonal_Validator = new ValidatorBase(true);

        public static ValidatorBase IsDatetimeAdded_Validator = new ValidatorBase(false);

        public static ValidatorBase IsSubjectEditable_Validator = new ValidatorBase(false);

        public static ValidatorBase CanOverwriteRecipient_Validator = new ValidatorBase(false);

        /// <summary>
        /// No NullValueHandling here, so a null Description is written as JSON null rather than
        /// left out.
        /// </summary>
        [JsonProperty(@"description")]
        public string Description { get; set; }

        // [maxLength: 255]
        [JsonProperty(@"email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        /// <summary>
        /// Nullable with NullValueHandling.Ignore, so a missing "isValidEmail" stays null and a
        /// null value is omitted when serialized.
        /// </summary>
        [JsonProperty(@"isValidEmail", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsValidEmail { get; set; }

        /// <summary>
        /// Optional contact id
        /// </summary>
        [JsonProperty(@"id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Like Description, written as JSON null when unset.
        /// </summary>
        [JsonProperty(@"introductionText")]
        public string IntroductionText { get; set; }

        // [maxLength: 255]
        [JsonProperty(@"subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }

        /// <summary>
        /// Whether the conversation is from a personal user or a system email
        /// </summary>
        [JsonProperty(@"isPersonal")]
        public bool IsPersonal { get; set; }

        /// <summary>
        /// Use a &lt;datetime&gt; tag for the subject
        /// </summary>
        [JsonProperty(@"isDatetimeAdded", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDatetimeAdded { get; set; }

        /// <summary>
        /// @Deprecated Keep this value false
        /// </summary>
        [JsonProperty(@"isSubjectEditable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSubjectEditable { get; set; }

        [JsonProperty(@"canOverwriteRecipient", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanOverwriteRecipient { get; set; }

        /// <summary>
        /// Short-circuits with &amp;&amp;, so later validators are skipped once one returns false.
        /// The other fields are not checked here. IsPersonal is a plain bool, so a missing
        /// "isPersonal" is passed in as false.
        /// </summary>
        public bool Validate()
        {
            return Description_Validator.Validate(Description)
                    && IntroductionText_Validator.Validate(IntroductionText)
                    && IsPersonal_Validator.Validate(IsPersonal);
        }
    }

    public class GetResponse : Response
    {
        /// <summary>
        /// Holds the decoded body once read; stays null for non-200 responses.
        /// </summary>
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if(_typedContent != null) 
                {
                    return _typedContent;
                }

                // Only 200 OK is decoded; any other status returns null without reading
                // RawContent.
                switch(this.StatusCode) 
                {
                    case System.Net.HttpStatusCode.OK:
                        // Waits synchronously on ReadAsAsync, which picks a formatter from the
                        // content type. ConfigureAwait(false) keeps the continuation off the
                        // caller's synchronization context, which matters because GetResult blocks
                        // that thread. Caching means later reads skip decoding.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        return _typedContent;    
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK
        {
            get
            {
                // The "as" cast yields null when Content is null, as on any non-200 status.
                return Content as GetOKContent;
            }
        }
    }
}
