/*
 * Holds five organization counts from a successful quickstats response, each read from its
 * camelCase JSON key into a long. Validate runs each count through its own static number
 * validator, in declared order, and stops at the first one that fails.
 */
using Newtonsoft.Json;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Quickstats
{
  /// <summary>
  /// Content
  /// </summary>
  public partial class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
  {
      /// <summary>
      /// If the JSON has no activeUsers key, Newtonsoft leaves the property at 0, and the same
      /// applies to every count below.
      /// </summary>
      [JsonProperty("activeUsers")]
      public long ActiveUsers
      { 
        get; set; 
      }

      [JsonProperty("admins")]
      public long Admins
      { 
        get; set; 
      }

      [JsonProperty("messagesSent")]
      public long MessagesSent
      { 
        get; set; 
      }

      [JsonProperty("rekeyableAccounts")]
      public long RekeyableAccounts
      { 
        get; set; 
      }

      [JsonProperty("suspendedUsers")]
      public long SuspendedUsers
      { 
        get; set; 
      }

    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       // The && chain short-circuits, so later validators are not called once one returns false;
       // the closing true does not change the result.
       return ActiveUsers_Validator.Validate(ActiveUsers)
          && Admins_Validator.Validate(Admins)
          && MessagesSent_Validator.Validate(MessagesSent)
          && RekeyableAccounts_Validator.Validate(RekeyableAccounts)
          && SuspendedUsers_Validator.Validate(SuspendedUsers)
          && true;
    }
    

        /// <summary>
        /// All five validators are built with identical arguments. They are public static and not
        /// readonly, so assigning a new instance changes Validate for every GetOKContent object.
        /// </summary>
        public static Validators.ValidatorNumber ActiveUsers_Validator = new Validators.ValidatorNumber(
          null,
          default(double?),
          false,
          default(double?),
          false,
          true
        );
        public static Validators.ValidatorNumber Admins_Validator = new Validators.ValidatorNumber(
          null,
          default(double?),
          false,
          default(double?),
          false,
          true
        );
        public static Validators.ValidatorNumber MessagesSent_Validator = new Validators.ValidatorNumber(
          null,
          default(double?),
          false,
          default(double?),
          false,
          true
        );
        public static Validators.ValidatorNumber RekeyableAccounts_Validator = new Validators.ValidatorNumber(
          null,
          default(double?),
          false,
          default(double?),
          false,
          true
        );
        public static Validators.ValidatorNumber SuspendedUsers_Validator = new Validators.ValidatorNumber(
          null,
          default(double?),
          false,
          default(double?),
          false,
          true
        );
    }
}
