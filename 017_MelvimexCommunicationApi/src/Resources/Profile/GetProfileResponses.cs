/*
 * Typed JSON bodies and a lazily parsed response wrapper for the profile resource. GetResponse
 * holds the raw HTTP content and, on the first read of Content with status 200, deserializes it
 * into GetOKContent and caches it; ContentOK narrows that result to the typed class. GetOKContent
 * and PostOKContent carry the same profile fields. Each field is paired with a static validator
 * instance shared by every object of the class, and each class's Validate method runs a fixed
 * subset of those validators.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Profile
{
    /// <summary>
    /// Deserialized 200 body of the profile GET. Properties marked NullValueHandling.Ignore are
    /// left out when serializing a null value. The accountType, email, showRealSender and uuid
    /// properties have no such setting, so they are always written: null strings as null, and value
    /// types with their current value.
    /// </summary>
    public class GetOKContent : ResponseContent
    {

          /* Field: absenceDisablesPush type: Boolean nullable  */
          [JsonProperty("absenceDisablesPush", NullValueHandling = NullValueHandling.Ignore)]
              public Boolean? AbsenceDisablesPush
              { get; set; }
                /// <summary>
                /// The validators are static, so one instance per field serves every GetOKContent,
                /// and changing a constructor argument affects all of them. AbsenceDisablesPush is
                /// Boolean?, so an absent key reads as null rather than false.
                /// </summary>
                public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(/* isNullable: */ false);
        
          /* Field: absenceMessage type: String nullable  */
          [JsonProperty("absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
              public String AbsenceMessage
              { get; set; }
                public static ValidatorString AbsenceMessage_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /*
              Field: accountType (via $ref)
              Description:Defines whether the account is a Melvimex only account, or linked to an OBA/Outlook Add-in account
          */
          [JsonProperty("accountType")]
              [JsonConverter(typeof(TolerantStringEnumConverter))]
              public EAccountType AccountType
              { get; set; }
                /// <summary>
                /// AccountType is a non-nullable enum read through TolerantStringEnumConverter. If
                /// the JSON lacks accountType, the property keeps the enum's default value instead
                /// of null.
                /// </summary>
                public static ValidatorBase AccountType_Validator = new ValidatorBase(/* isNullable: */ true);
        
          /* Field: email type: String  */
          [JsonProperty("email")]
              public String Email
              { get; set; }
                /// <summary>
                /// The pattern takes a local part of letters in any script (\p{L}), digits and the
                /// listed symbol characters, split by single dots, then '@'. After that comes a
                /// domain of at least two labels made of letters, digits or hyphens. A leading,
                /// trailing or doubled dot in the local part fails, and so does a domain with no
                /// dot at all.
                /// </summary>
                public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", /* isNullable: */ true);
        
          /* Field: fullName type: String nullable  */
          [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
              public String FullName
              { get; set; }
                public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, /* isNullable: */ false);
        
          /* Field: holidayMessage type: String nullable  */
          [JsonProperty("holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
              public String HolidayMessage
              { get; set; }
                public static ValidatorString HolidayMessage_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: language type: String nullable  */
          [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
              public String Language
              { get; set; }
                /// <summary>
                /// Language must be two or three lowercase ASCII letters: 'en' and 'nld' match,
                /// while 'EN' and 'en-GB' do not.
                /// </summary>
                public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", /* isNullable: */ false);
        
          /* Field: nickName type: String nullable  */
          [JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
              public String NickName
              { get; set; }
                public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, /* isNullable: */ false);
        
          /* Field: organizationLogo type: String nullable  */
          [JsonProperty("organizationLogo", NullValueHandling = NullValueHandling.Ignore)]
              public String OrganizationLogo
              { get; set; }
                public static ValidatorString OrganizationLogo_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: organizationName type: String nullable  */
          [JsonProperty("organizationName", NullValueHandling = NullValueHandling.Ignore)]
              public String OrganizationName
              { get; set; }
                public static ValidatorString OrganizationName_Validator = new ValidatorString(255, 1, null, /* isNullable: */ false);
        
          /* Field: organizationId type: String nullable  */
          [JsonProperty("organizationId", NullValueHandling = NullValueHandling.Ignore)]
              public String OrganizationId
              { get; set; }
                public static ValidatorString OrganizationId_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: picture type: String nullable  */
          [JsonProperty("picture", NullValueHandling = NullValueHandling.Ignore)]
              public String Picture
              { get; set; }
                public static ValidatorString Picture_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: phoneNumber type: String nullable  */
          [JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
              public String PhoneNumber
              { get; set; }
                public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, /* isNullable: */ false);
        
          /* Field: registered type: String nullable  */
          [JsonProperty("registered", NullValueHandling = NullValueHandling.Ignore)]
              public String Registered
              { get; set; }
                /// <summary>
                /// Registered is kept as the raw JSON string, and no date parsing happens in this
                /// class.
                /// </summary>
                public static ValidatorString Registered_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: showRealSender type: Boolean  */
          [JsonProperty("showRealSender")]
              public Boolean ShowRealSender
              { get; set; }
                /// <summary>
                /// ShowRealSender is a plain Boolean, so a missing showRealSender key reads as
                /// false and cannot be told apart from an explicit false.
                /// </summary>
                public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(/* isNullable: */ true);
        
          /* Field: showRealSenderDefault type: Boolean nullable  */
          [JsonProperty("showRealSenderDefault", NullValueHandling = NullValueHandling.Ignore)]
              public Boolean? ShowRealSenderDefault
              { get; set; }
                /// <summary>
                /// Unlike ShowRealSender, this is Boolean?, so a missing key leaves null and null
                /// is omitted on serialization.
                /// </summary>
                public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(/* isNullable: */ false);
        
          /* Field: timezone type: String nullable  */
          [JsonProperty("timezone", NullValueHandling = NullValueHandling.Ignore)]
              public String Timezone
              { get; set; }
                public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: uuid type: String  */
          [JsonProperty("uuid")]
              public String Uuid
              { get; set; }
                /// <summary>
                /// Uuid has no NullValueHandling setting, so a null Uuid is still written to JSON
                /// as null.
                /// </summary>
                public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, /* isNullable: */ true);
        /// <summary>
        /// Checks accountType, email, showRealSender and uuid in that order and returns false at
        /// the first one its validator rejects, or true when all four pass. The validators of the
        /// other properties are not called here, so constraints such as the language pattern never
        /// change the result.
        /// </summary>
        public Boolean Validate()
        {
            
                if(!AccountType_Validator.Validate(AccountType)) return false;
                if(!Email_Validator.Validate(Email)) return false;
                if(!ShowRealSender_Validator.Validate(ShowRealSender)) return false;
                if(!Uuid_Validator.Validate(Uuid)) return false;
              return true;
        }
    }
    
    /// <summary>
    /// Wraps a raw profile GET reply, and parsing into a typed body is deferred until Content is
    /// first read.
    /// </summary>
    public class GetResponse : Response
    {
        // private interpretation of content
        private ResponseContent _typedContent = null;

        // parse the generic response content object into its suggested (schema infered) type
        public override ResponseContent Content
        {
            get
            {
                // The cache check makes repeat reads return the same object without reparsing the
                // body. It only takes effect after a non-null parse, so for a non-200 status every
                // read runs the switch again and returns null.
                if (_typedContent != null) return _typedContent;

                switch (StatusCode)
                {
                    // Only status 200 has a typed body here. The read blocks the calling thread
                    // until ReadAsAsync finishes, and ConfigureAwait(false) keeps that completion
                    // from needing the caller's synchronization context. Any other status leaves
                    // _typedContent null.
                    case HttpStatusCode.OK: { _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break; }
                    
                }
                
                return _typedContent;
            }
        }

          // provides the strictly typed content for http status 200, otherwise null
          public virtual GetOKContent ContentOK
          {
              // Yields null whenever the status was not 200, because Content is then null and the
              // as-cast passes null through.
              get { return Content as GetOKContent; }
          }
        
        
    }

    /// <summary>
    /// Declares the same fields, JSON names and validator arguments as GetOKContent. The two
    /// classes share no code, so an edit to one is not carried over to the other.
    /// </summary>
    public class PostOKContent : ResponseContent
    {

          /* Field: absenceDisablesPush type: Boolean nullable  */
          [JsonProperty("absenceDisablesPush", NullValueHandling = NullValueHandling.Ignore)]
              public Boolean? AbsenceDisablesPush
              { get; set; }
                /// <summary>
                /// Boolean?, so an absent absenceDisablesPush key reads as null, in contrast to the
                /// plain Boolean ShowRealSender below.
                /// </summary>
                public static ValidatorBase AbsenceDisablesPush_Validator = new ValidatorBase(/* isNullable: */ false);
        
          /* Field: absenceMessage type: String nullable  */
          [JsonProperty("absenceMessage", NullValueHandling = NullValueHandling.Ignore)]
              public String AbsenceMessage
              { get; set; }
                public static ValidatorString AbsenceMessage_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /*
              Field: accountType (via $ref)
              Description:Defines whether the account is a Melvimex only account, or linked to an OBA/Outlook Add-in account
          */
          [JsonProperty("accountType")]
              [JsonConverter(typeof(TolerantStringEnumConverter))]
              public EAccountType AccountType
              { get; set; }
                public static ValidatorBase AccountType_Validator = new ValidatorBase(/* isNullable: */ true);
        
          /* Field: email type: String  */
          [JsonProperty("email")]
              public String Email
              { get; set; }
                /// <summary>
                /// Same email pattern and arguments as GetOKContent.Email_Validator.
                /// </summary>
                public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", /* isNullable: */ true);
        
          /* Field: fullName type: String nullable  */
          [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
              public String FullName
              { get; set; }
                public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, /* isNullable: */ false);
        
          /* Field: holidayMessage type: String nullable  */
          [JsonProperty("holidayMessage", NullValueHandling = NullValueHandling.Ignore)]
              public String HolidayMessage
              { get; set; }
                public static ValidatorString HolidayMessage_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: language type: String nullable  */
          [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
              public String Language
              { get; set; }
                public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", /* isNullable: */ false);
        
          /* Field: nickName type: String nullable  */
          [JsonProperty("nickName", NullValueHandling = NullValueHandling.Ignore)]
              public String NickName
              { get; set; }
                public static ValidatorString NickName_Validator = new ValidatorString(255, 1, null, /* isNullable: */ false);
        
          /* Field: organizationLogo type: String nullable  */
          [JsonProperty("organizationLogo", NullValueHandling = NullValueHandling.Ignore)]
              public String OrganizationLogo
              { get; set; }
                public static ValidatorString OrganizationLogo_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: organizationName type: String nullable  */
          [JsonProperty("organizationName", NullValueHandling = NullValueHandling.Ignore)]
              public String OrganizationName
              { get; set; }
                public static ValidatorString OrganizationName_Validator = new ValidatorString(255, 1, null, /* isNullable: */ false);
        
          /* Field: organizationId type: String nullable  */
          [JsonProperty("organizationId", NullValueHandling = NullValueHandling.Ignore)]
              public String OrganizationId
              { get; set; }
                public static ValidatorString OrganizationId_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: picture type: String nullable  */
          [JsonProperty("picture", NullValueHandling = NullValueHandling.Ignore)]
              public String Picture
              { get; set; }
                public static ValidatorString Picture_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: phoneNumber type: String nullable  */
          [JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
              public String PhoneNumber
              { get; set; }
                public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, /* isNullable: */ false);
        
          /* Field: registered type: String nullable  */
          [JsonProperty("registered", NullValueHandling = NullValueHandling.Ignore)]
              public String Registered
              { get; set; }
                public static ValidatorString Registered_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: showRealSender type: Boolean  */
          [JsonProperty("showRealSender")]
              public Boolean ShowRealSender
              { get; set; }
                public static ValidatorBase ShowRealSender_Validator = new ValidatorBase(/* isNullable: */ true);
        
          /* Field: showRealSenderDefault type: Boolean nullable  */
          [JsonProperty("showRealSenderDefault", NullValueHandling = NullValueHandling.Ignore)]
              public Boolean? ShowRealSenderDefault
              { get; set; }
                public static ValidatorBase ShowRealSenderDefault_Validator = new ValidatorBase(/* isNullable: */ false);
        
          /* Field: timezone type: String nullable  */
          [JsonProperty("timezone", NullValueHandling = NullValueHandling.Ignore)]
              public String Timezone
              { get; set; }
                public static ValidatorString Timezone_Validator = new ValidatorString(null, null, null, /* isNullable: */ false);
        
          /* Field: uuid type: String  */
          [JsonProperty("uuid")]
              public String Uuid
              { get; set; }
                public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, /* isNullable: */ true);
        /// <summary>
        /// Same checks in the same order as GetOKContent.Validate: accountType, email,
        /// showRealSender, uuid, stopping at the first rejection.
        /// </summary>
        public Boolean Validate()
        {
            
                if(!AccountType_Validator.Validate(AccountType)) return false;
                if(!Email_Validator.Validate(Email)) return false;
                if(!ShowRealSender_Validator.Validate(ShowRealSender)) return false;
                if(!Uuid_Validator.Validate(Uuid)) return false;
              return true;
        }
    }
}
