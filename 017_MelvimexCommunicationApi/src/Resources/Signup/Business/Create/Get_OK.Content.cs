/*
 * Holds the data returned by a successful business create GET: email, code, subscription, a
 * feature list and an optional list of legal document sets. Validate checks email, code,
 * subscription and features in that order and stops at the first failure.
 */
using Newtonsoft.Json;
using Models = Melvimex.Communication.Api.Models;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.Business.Create
{
  /// <summary>
  /// OK
  /// </summary>
  public partial class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
  {
      [JsonProperty("email")]
      public string Email
      { 
        get; set; 
      }

      [JsonProperty("code")]
      public string Code
      { 
        get; set; 
      }

      [JsonProperty("subscription")]
      public Models.Subscription Subscription
      { 
        get; set; 
      }

      [JsonProperty("features")]
      public System.Collections.Generic.ICollection<Models.EntitySignupBusinessFeature> Features
      { 
        get; set; 
      }

      /// <summary>
      /// With NullValueHandling.Ignore, a null value in the JSON leaves this property untouched,
      /// and a null property is left out when serializing.
      /// </summary>
      [JsonProperty("legalDocumentSets", NullValueHandling = NullValueHandling.Ignore)]
      public System.Collections.Generic.ICollection<Models.LegalDocumentSet> LegalDocumentSets
      { 
        get; set; 
      }

    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       // Casting Features_Validator to ValidatorBase binds the call to the Validate method visible
       // on ValidatorBase.
       return Email_Validator.Validate(Email)
          && Code_Validator.Validate(Code)
          && Subscription_Validator.Validate(this.Subscription)
          && ((Validators.ValidatorBase)Features_Validator).Validate(Features)
          && true;
    }
    

        public static Validators.ValidatorString Email_Validator = new Validators.ValidatorString(
          255,
          default(int?),
          @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$",
          true
        );
        /// <summary>
        /// Takes 100 and 1 as its first two arguments, the same as Code_Validator in the business
        /// signup request.
        /// </summary>
        public static Validators.ValidatorString Code_Validator = new Validators.ValidatorString(
          100,
          1,
          default(string),
          true
        );
        public static Validators.ValidatorBase Subscription_Validator = new Validators.ValidatorBase(
          true
        );
        public static Validators.ValidatorArray Features_Validator = new Validators.ValidatorArray(
          default(int?),
          default(int?),
          false,
          true
        );
        /// <summary>
        /// Differs from Features_Validator only in its last argument, false instead of true.
        /// </summary>
        public static Validators.ValidatorArray LegalDocumentSets_Validator = new Validators.ValidatorArray(
          default(int?),
          default(int?),
          false,
          false
        );
    }
}
