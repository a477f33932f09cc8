using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Models
{

#pragma warning disable // Disable all warnings


    /// <summary>
    /// EmailProperties Model
    /// </summary>
    public partial class EmailProperties
    {
        /// <summary>
        /// Property `emailSensitivityLabel`
        /// </summary>
        [JsonProperty("emailSensitivityLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string EmailSensitivityLabel { get; set; }

        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // The only property is optional and its validator has no constraints, so the model
            // always counts as valid.
            return true;
        }

        /// <summary>
        /// Metadata for property `emailSensitivityLabel`
        /// </summary>
        public static Base.ValidatorString EmailSensitivityLabel_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );
    }
}
