/*
 * Models the JSON body of a 200 reply to a POST on the invites collection, which PostResponse
 * deserializes on demand. It has the same fields, JSON names and validator arguments as the
 * single-invite reply bodies. Validate combines the Id, Email, InvitedBy and Status checks.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites
{
    /// <summary>
    ///  (status:200)
    /// </summary>
    public  class PostOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// The id property
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// Only the final true is given, so no first argument or pattern applies to Id.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

        /// <summary>
        /// The email property
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, @"^([\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        /// <summary>
        /// The invited_by property
        /// </summary>
        [JsonProperty("invitedBy")]
        public string InvitedBy { get; set; }
        /// <summary>
        /// InvitedBy is held to the same first argument and pattern as Email.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString InvitedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, @"^([\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        /// <summary>
        /// The expire_date property
        /// </summary>
        [JsonProperty("expireDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ExpireDate { get; set; }
        /// <summary>
        /// Nullable dates skipped when null stay null if the reply leaves them out.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase ExpireDate_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        /// <summary>
        /// The full_name property
        /// </summary>
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, false);

        /// <summary>
        /// The invite_message property
        /// </summary>
        [JsonProperty("inviteMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string InviteMessage { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString InviteMessage_Validator = new Melvimex.Communication.Api.Base.ValidatorString(4096, null, null, false);

        /// <summary>
        /// The notification_send property
        /// </summary>
        [JsonProperty("notificationSend", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? NotificationSend { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorBase NotificationSend_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        /// <summary>
        /// The response_date property
        /// </summary>
        [JsonProperty("responseDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ResponseDate { get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorBase ResponseDate_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        /// <summary>
        /// The status property
        /// </summary>
        [JsonProperty("status"), JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EAccountInviteStatus Status { get; set; }
        /// <summary>
        /// A missing "status" leaves this non-nullable enum at its default value.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase Status_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
    
        /// <summary>
        /// Short-circuits on the first failing check among the four fields.
        /// </summary>
        public bool Validate()
        {
            return
                Id_Validator.Validate(this.Id)
                &&
                Email_Validator.Validate(this.Email)
                &&
                InvitedBy_Validator.Validate(this.InvitedBy)
                &&
                Status_Validator.Validate(this.Status);
        }
    
    }
}
