/*
 * Shapes the JSON exchanged by the account creation call. PostRequestParameter is serialized as
 * the request body, and PostResponse turns a 200 OK reply into PostOKContent the first time
 * Content is read. Each data class carries static validators and a Validate method that chains
 * some of them with &&, stopping at the first failure. The creating call runs the request check
 * only when the client has a validation handler.
 */
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Accounts
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Non-nullable, so a missing "active" key deserializes as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("active")]
        public bool Active { get; set; }
    
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }
    
        /// <summary>
        /// Ignore makes Json.NET skip a JSON null for this key, leaving the property at its default
        /// of null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fullName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FullName { get; set; }

        [Newtonsoft.Json.JsonProperty("functions", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.FunctionEntity> Functions { get; set; }
    
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("organizationalUnitName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string OrganizationalUnitName { get; set; }

        [Newtonsoft.Json.JsonProperty("adminRoles", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.AdminRole> AdminRoles { get; set; }
    
        /// <summary>
        /// Checks only Active, Email and Id, in that order; because of &amp;&amp;, an invalid Email
        /// means Id is never checked.
        /// </summary>
        public bool Validate()
        {
            return
                Active_Validator.Validate(this.Active) &&
                Email_Validator.Validate(this.Email) &&
                Id_Validator.Validate(this.Id);
        }
    
        public static Melvimex.Communication.Api.Base.ValidatorBase Active_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, false);

        public static Melvimex.Communication.Api.Base.ValidatorArray Functions_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString OrganizationalUnitName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, false);
        public static Melvimex.Communication.Api.Base.ValidatorArray AdminRoles_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
    }

    /// <summary>
    /// Request body for creating an account; email and fullName have no NullValueHandling, so a
    /// null there is written as JSON null, while a null password is left out of the body entirely.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// Email field
        /// </summary>
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }
        
        /// <summary>
        /// full_name field
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fullName")]
        public string FullName { get; set; }
        
        /// <summary>
        /// Password field
        /// </summary>
        [Newtonsoft.Json.JsonProperty("password", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Password { get; set; }
        
    
        /// <summary>
        /// Runs only the Email and FullName checks, in that order; the creating call consults it
        /// only when OnValidationError is set and still sends the body when it fails.
        /// </summary>
        public bool Validate()
        {
            return
                Email_Validator.Validate(this.Email) &&
                FullName_Validator.Validate(this.FullName);
        }
    
        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString Password_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, 1, null, false);
    }

    /// <summary>
    /// Typed wrapper over the creation reply: only 200 OK is parsed, and other statuses leave
    /// Content null.
    /// </summary>
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {           
                // Once parsed, the same object comes back on every later read without touching
                // RawContent again.
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Reads and deserializes the body synchronously, blocking the calling
                        // thread until the content is available.
                        this._typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
    
                    default:
                    break;
                }

                return this._typedContent;
            }
        }
        /// <summary>
        /// Null unless the status was 200 OK.
        /// </summary>
        public virtual PostOKContent ContentOK => this.Content as PostOKContent;
    }
    #pragma warning restore 1591
}
