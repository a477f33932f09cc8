/*
 * Describes one signup addressbook as returned by the server: uuid, name, description, color and
 * member count. Validate checks each property with its own static validator, in that order, and
 * stops at the first failure.
 */
using Newtonsoft.Json;
using Validators = Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksSignupUuidOrLeaveToken
{
  /// <summary>
  /// The signup addressbook requested
  /// </summary>
  public partial class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
  {
      [JsonProperty("uuid")]
      public string Uuid
      { 
        get; set; 
      }

      [JsonProperty("name")]
      public string Name
      { 
        get; set; 
      }

      [JsonProperty("description")]
      public string Description
      { 
        get; set; 
      }

      [JsonProperty("color")]
      public string Color
      { 
        get; set; 
      }

      /// <summary>
      /// Stays 0 when the JSON has no memberCount key.
      /// </summary>
      [JsonProperty("memberCount")]
      public long MemberCount
      { 
        get; set; 
      }

    /// <summary>
    /// Verifies that the current content is valid
    /// </summary>
    public bool Validate()
    {
       // The trailing true leaves the result unchanged. Once a validator returns false, the ones
       // after it are not called.
       return Uuid_Validator.Validate(Uuid)
          && Name_Validator.Validate(Name)
          && Description_Validator.Validate(Description)
          && Color_Validator.Validate(Color)
          && MemberCount_Validator.Validate(MemberCount)
          && true;
    }
    

        /// <summary>
        /// The Uuid and Color validators take no numeric arguments and no pattern. Name and
        /// Description differ from them only by passing 255 as the first argument.
        /// </summary>
        public static Validators.ValidatorString Uuid_Validator = new Validators.ValidatorString(
          default(int?),
          default(int?),
          default(string),
          true
        );
        public static Validators.ValidatorString Name_Validator = new Validators.ValidatorString(
          255,
          default(int?),
          default(string),
          true
        );
        public static Validators.ValidatorString Description_Validator = new Validators.ValidatorString(
          255,
          default(int?),
          default(string),
          true
        );
        public static Validators.ValidatorString Color_Validator = new Validators.ValidatorString(
          default(int?),
          default(int?),
          default(string),
          true
        );
        /// <summary>
        /// Built with the same arguments as the quickstats count validators. These fields are
        /// public static and writable, so replacing one changes Validate for every instance.
        /// </summary>
        public static Validators.ValidatorNumber MemberCount_Validator = new Validators.ValidatorNumber(
          null,
          default(double?),
          false,
          default(double?),
          false,
          true
        );
    }
}
