/*
 * Describes one recipient for Newtonsoft.Json: an email address plus an optional name, language,
 * phone number, recipient type and access-right setups. Every property except Email is omitted
 * from JSON when null. Email is also the only property Validate checks. The other validators, with
 * their length and pattern settings, are built but not called here.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// A recipient
    /// </summary>
    public class Recipient
    {
        // AccessRightSetup
        /// <summary>Gets or sets Recipient.AccessRightSetup</summary>
        [ JsonProperty("accessRightSetup", NullValueHandling = NullValueHandling.Ignore ) ]
        public ICollection<AccessRightSetup> AccessRightSetup { get; set; }
        public static ValidatorArray AccessRightSetup_Validator = new ValidatorArray(
        1,
        null,
        false,
        false
        );
        
        // Email
        /// <summary>Gets or sets Recipient.Email</summary>
        [ JsonProperty("email") ]
        public string Email { get; set; }
        /// <summary>
        /// The local part must be one or more dot-joined runs, so a leading, trailing or doubled
        /// dot fails. After '@' comes a domain of at least two dot-joined labels of letters, digits
        /// and hyphens, so a domain with no dot fails. \p{L} admits letters from any script. The
        /// same pattern appears on Sender elsewhere.
        /// </summary>
        public static ValidatorString Email_Validator = new ValidatorString(
        255,
        null,
        "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$",
        true
        );
        
        // FullName
        /// <summary>Gets or sets Recipient.FullName</summary>
        [ JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore ) ]
        public string FullName { get; set; }
        public static ValidatorString FullName_Validator = new ValidatorString(
        255,
        1,
        null,
        false
        );
        
        // Language
        /// <summary>Gets or sets Recipient.Language</summary>
        [ JsonProperty("language", NullValueHandling = NullValueHandling.Ignore ) ]
        public string Language { get; set; }
        /// <summary>
        /// Accepts exactly two or three lowercase ASCII letters: "en" passes, while "EN" and
        /// "en-US" fail.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(
        null,
        null,
        "^[a-z]{2,3}$",
        false
        );
        
        // Phonenumber
        /// <summary>Gets or sets Recipient.Phonenumber</summary>
        [ JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Ignore ) ]
        public string Phonenumber { get; set; }
        public static ValidatorString Phonenumber_Validator = new ValidatorString(
        255,
        null,
        null,
        false
        );
        
        // RecipientType
        /// <summary>Gets or sets Recipient.RecipientType</summary>
        [ JsonProperty("recipientType", NullValueHandling = NullValueHandling.Ignore ) ]
        [ JsonConverter(typeof(TolerantStringEnumConverter)) ]
        public ERecipientType? RecipientType { get; set; }
        /// <summary>
        /// RecipientType is nullable and read through TolerantStringEnumConverter, so a body
        /// without "recipientType" leaves it null.
        /// </summary>
        public static ValidatorBase RecipientType_Validator = new ValidatorBase(
        false
        );


        // Validate
        /// <summary>
        /// Recipientの検証
        /// </summary>
        public bool Validate()
        {
            return true
                && Email_Validator.Validate(Email)
                ;
        }
    }
}
