/*
 * JSON shape of the 200 reply for a file's metadata, deserialized by GetResponse.Content. Each
 * property pairs with a static validator, and Validate runs six of them in order. GetResponse does
 * not call Validate, so the caller has to.
 */
using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid
{
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// The validators are static and shared by every instance, so reassigning one changes
        /// validation for every reply of this type.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase Downloadable_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
        /// <summary>
        /// Downloadable and Empty are nullable, so a missing field stays null. Both are also left
        /// out of Validate.
        /// </summary>
        [JsonProperty("downloadable", NullValueHandling = NullValueHandling.Ignore)]
        public System.Nullable<bool> Downloadable{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorBase Empty_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
        [JsonProperty("empty", NullValueHandling = NullValueHandling.Ignore)]
        public System.Nullable<bool> Empty{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorString FileType_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);
        [JsonProperty("fileType")]
        public string FileType{ get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        [JsonProperty("id")]
        public string Id{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorBase Inline_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        /// <summary>
        /// Inline, OpenedBy and Size are non-nullable. A missing inline field deserializes to false
        /// and a missing opened_by or size to 0, so an absent field looks the same as a real zero
        /// or false.
        /// </summary>
        [JsonProperty("inline")]
        public bool Inline{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorString Name_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);
        [JsonProperty("name")]
        public string Name{ get; set; }
        public static Melvimex.Communication.Api.Base.ValidatorNumber OpenedBy_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(null, null, false, null, false, true);
        [JsonProperty("opened_by")]
        public long OpenedBy{ get; set; }
        
        public static Melvimex.Communication.Api.Base.ValidatorNumber Size_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(null, 5497558138880, false, null, false, true);
        [JsonProperty("size")]
        public double Size{ get; set; }

        /// <summary>
        /// The &amp;&amp; short-circuits, so checking stops at the first failing property, and the
        /// bool result does not say which property failed.
        /// </summary>
        public bool Validate()
        {
            return FileType_Validator.Validate(FileType) && Id_Validator.Validate(Id) && Inline_Validator.Validate(Inline) && Name_Validator.Validate(Name) && OpenedBy_Validator.Validate(OpenedBy) && Size_Validator.Validate(Size);
        }
    }
}
