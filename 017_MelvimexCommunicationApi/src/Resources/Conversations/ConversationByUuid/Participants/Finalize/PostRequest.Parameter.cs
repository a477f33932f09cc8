namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Finalize
{
    #region Imports

    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    /// <summary>
    /// Parameter container for the resource PostRequest
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// The first alternative accepts a three-part dot-separated token starting with "eyJ"; the
        /// second accepts a "Z" followed by three dot-separated numbers and a final segment. The
        /// final false leaves the token optional.
        /// </summary>
        public static ValidatorString DownloadGrantToken_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", false);

        /// <summary>
        /// JWT download grant token to elevate the request with for it to be evaluated as a recipient download.
        /// If this value is send along it is not necessary to send along an access_key.
        /// </summary>
        [JsonProperty("downloadGrantToken", NullValueHandling = NullValueHandling.Ignore)]
        public string DownloadGrantToken { get; set; }

        /// <summary>
        /// The true flags mark the list as required; the minimum of 0 lets an empty list pass.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, 0, true, true);

        /// <summary>
        /// Gets or sets Items
        /// </summary>
        [JsonProperty("items")]
        public ICollection<Recipient> Items { get; set; }

        /// <summary>
        /// Validates all properties of this request parameter container
        /// </summary>
        /// <returns>Returns true if valid, false when invalid</returns>
        public bool Validate()
        {
            // The download grant token is not validated here, so a value of the wrong shape still
            // passes Validate.
            return Items_Validator.Validate(this.Items);
        }
    }
}
