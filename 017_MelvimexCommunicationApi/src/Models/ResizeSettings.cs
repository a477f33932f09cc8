/*
 * Carries a target height and width, with the same extension-data round trip as the other models
 * that keep undeclared JSON properties. Validate checks height, then width, and stops at the first
 * failure.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// The new dimensions to resize the account key file to. If left empty, the file is not resized
    /// </summary>
    public class ResizeSettings
    {
        // Height
        /// <summary>Gets or sets ResizeSettings.Height</summary>
        [ JsonProperty("height") ]
        public double Height { get; set; }
        /// <summary>
        /// Height and Width are plain doubles, so both are always written, and a body without them
        /// deserializes to 0 for each.
        /// </summary>
        public static ValidatorNumber Height_Validator = new ValidatorNumber(
        -1,
        null,
        false,
        null,
        false,
        true
        );
        
        // Width
        /// <summary>Gets or sets ResizeSettings.Width</summary>
        [ JsonProperty("width") ]
        public double Width { get; set; }
        public static ValidatorNumber Width_Validator = new ValidatorNumber(
        -1,
        null,
        false,
        null,
        false,
        true
        );

        // Allows undocumented properties
        [ JsonIgnore ]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        [ JsonExtensionData ]
        private Dictionary<string, object> _additionalProperties
        {
            get;
            set;
        }
        [ System.Runtime.Serialization.OnDeserialized ]
        private void _OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                // The copy is made only if Newtonsoft.Json found unmatched properties. Otherwise
                // AdditionalProperties keeps whatever value it had.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        [ System.Runtime.Serialization.OnSerializing ]
        private void _OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                // Copying here, not in the setter, means the private dictionary is refreshed only
                // at serialization time.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        // Validate
        /// <summary>
        /// ResizeSettingsの検証
        /// </summary>
        public bool Validate()
        {
            // If Height_Validator returns false, Width is never checked.
            return true
                && Height_Validator.Validate(Height)
                && Width_Validator.Validate(Width)
                ;
        }
    }
}
