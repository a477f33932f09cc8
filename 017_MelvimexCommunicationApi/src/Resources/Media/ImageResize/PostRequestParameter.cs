using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Melvimex.Communication.Api.Extenders;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Media.ImageResize
{
    /// <summary>
    /// Options for resizing one stored image. Only Source is required, and it is always serialized,
    /// even when null.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// How should the image fit into the resized format?
        /// </summary>
        [JsonProperty(PropertyName = "fitIn", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public EFitIn? FitIn { get; set; }
    
        /// <summary>
        /// When fitting an image against a bounding box, how much cropping is acceptable? Is the operation still ok when up-scaling is required to avoid cropping.
        /// </summary>
        [JsonProperty(PropertyName = "crop", NullValueHandling = NullValueHandling.Ignore)]
        
        public CropSettings Crop { get; set; }
    
        /// <summary>
        /// When cropping, which portion of the image is most important?
        /// </summary>
        [JsonProperty(PropertyName = "hAlign", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public EHAlign? HAlign { get; set; }
    
        /// <summary>
        /// Whether to flip the image horizontally before any other operations.
        /// </summary>
        [JsonProperty(PropertyName = "hFlip", NullValueHandling = NullValueHandling.Ignore)]
        
        public bool? HFlip { get; set; }
    
        /// <summary>
        /// The resize constraint for the image, if any.
        /// </summary>
        [JsonProperty(PropertyName = "resize", NullValueHandling = NullValueHandling.Ignore)]
        
        public ResizeSettings Resize { get; set; }
    
        /// <summary>
        /// The name of a media file already stored in filesystem media store.
        /// </summary>
        [JsonProperty(PropertyName = "source")]
        
        public string Source { get; set; }
    
        /// <summary>
        /// Threshold-based whitespace trimming happens before any resizing. Edge color is compared to background color within the specified fuzziness. Defaults to 10, meaning that most colors will match. 20% of edge color is acceptable. Rarely, one may have to set the trim value to 255 or -255 to trim every pixel within a photograph. Dimensions are based on the new bounding box of trimmed whitespace.
        /// </summary>
        [JsonProperty(PropertyName = "trim", NullValueHandling = NullValueHandling.Ignore)]
        
        public TrimSettings Trim { get; set; }
    
        /// <summary>
        /// When cropping, which portion of the image is most important?
        /// </summary>
        [JsonProperty(PropertyName = "vAlign", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public EVAlign? VAlign { get; set; }
    
        /// <summary>
        /// Whether to flip the image vertically before any other operations.
        /// </summary>
        [JsonProperty(PropertyName = "vFlip", NullValueHandling = NullValueHandling.Ignore)]
        
        public bool? VFlip { get; set; }
    
    
        // for additional, undefined properties
		
        [JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }
    
        [JsonExtensionData]
				private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }
    
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Any keys not declared above are collected, so this type can round-trip fields the
            // server adds.
            if (_additionalProperties != null) 
            {
				this.AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
        }
		
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null) 
            {
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
        }
    
        /// <summary>
        /// The other validator fields are declared but not consulted here.
        /// </summary>
        public bool Validate()
        {
            return
            Source_Validator.Validate(this.Source)		;
        }
        
        // used validator fields
        public static ValidatorBase FitIn_Validator = new ValidatorBase(false);
        /// <summary>
        /// These ValidatorBase(false) entries mark the options as optional and have no effect on
        /// Validate.
        /// </summary>
        public static ValidatorBase Crop_Validator = new ValidatorBase(false);
        public static ValidatorBase HAlign_Validator = new ValidatorBase(false);
        public static ValidatorBase HFlip_Validator = new ValidatorBase(false);
        public static ValidatorBase Resize_Validator = new ValidatorBase(false);
        public static ValidatorString Source_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Trim_Validator = new ValidatorBase(false);
        public static ValidatorBase VAlign_Validator = new ValidatorBase(false);
        public static ValidatorBase VFlip_Validator = new ValidatorBase(false);
    }
}
