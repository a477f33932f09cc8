/*
 * Holds the JSON body that a successful file lookup returns, mapped through Newtonsoft.Json
 * attributes, together with static validators for its fields. GetResponse deserializes it only for
 * status 200; a caller can then use Validate to check the parsed values.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid;
using Melvimex.Communication.Api.Base;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("downloadable")]
        public bool Downloadable { get; set; }
        /// <summary>
        /// Omitted from serialized output when null; on reading, an absent member leaves it null.
        /// </summary>
        [JsonProperty("downloadUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string DownloadUrl { get; set; }
        [JsonProperty("empty")]
        public bool Empty { get; set; }
        [JsonProperty("fileType")]
        public string FileType { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// Nullable, so an absent or null 'inline' member stays null rather than becoming false.
        /// </summary>
        [JsonProperty("inline", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Inline { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Stored as a double, so sizes beyond int range parse without overflow.
        /// </summary>
        [JsonProperty("size")]
        public double Size { get; set; }
        [JsonProperty("transformed", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Transformed { get; set; }
        /// <summary>
        /// The validators are static and shared by every instance; reassigning one changes
        /// validation for all GetOKContent objects.
        /// </summary>
        public static ValidatorBase Downloadable_Validator = new ValidatorBase(true);
        public static ValidatorString DownloadUrl_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase Empty_Validator = new ValidatorBase(true);
        public static ValidatorString FileType_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Inline_Validator = new ValidatorBase(false);
        public static ValidatorString Name_Validator = new ValidatorString(255, null, null, true);
        public static ValidatorNumber Size_Validator = new ValidatorNumber(null, 5368709120, false, null, false, true);
        public static ValidatorBase Transformed_Validator = new ValidatorBase(false);
        /// <summary>
        /// Joins the checks with &amp;&amp;, so it returns false at the first failing field and
        /// skips the rest.
        /// </summary>
        public bool Validate()
        {
            return Downloadable_Validator.Validate(Downloadable) && Empty_Validator.Validate(Empty) && FileType_Validator.Validate(FileType) && Id_Validator.Validate(Id) && Name_Validator.Validate(Name) && Size_Validator.Validate(Size);
        }
        public GetOKContent()
        {
        }

    }
}
