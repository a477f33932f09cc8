namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages
{
    #region Imports

    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    /// <summary>
    /// Response content wrapper for content from resource Get
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Items and Events are both optional lists; a missing list passes validation.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Gets or sets Items
        /// </summary>
        [JsonProperty("items")]
        public ICollection<ConversationMessageResponse> Items { get; set; }

        public static ValidatorArray Events_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Gets or sets Events
        /// </summary>
        [JsonProperty("events")]
        public ICollection<ConversationEvent> Events { get; set; }

        /// <summary>
        /// Pagination is the only required member; a response without it fails Validate.
        /// </summary>
        public static ValidatorBase Pagination_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets Pagination
        /// </summary>
        [JsonProperty("pagination")]
        public CommonPagination Pagination { get; set; }

        /// <summary>
        /// Validates all properties of this content
        /// </summary>
        /// <returns>Returns true if valid, false when invalid</returns>
        public bool Validate()
        {
            // Validation stops at the first failing member because of the short-circuit &&.
            return Items_Validator.Validate(this.Items) && Events_Validator.Validate(this.Events) && Pagination_Validator.Validate(this.Pagination);
        }
    }

    /// <summary>
    /// Response wrapper for response from resource Get
    /// </summary>
    public class GetResponse : Response
    {
        /// <summary>
        /// Caches the parsed body because the raw HTTP content stream cannot be read twice.
        /// </summary>
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                // Only a 200 OK gets a typed body; on any other status Content and ContentOK stay
                // null.
                switch (this.StatusCode)
                {
                    // Reads synchronously with ConfigureAwait(false) so blocking here does not
                    // wait on the caller's synchronization context.
                    case HttpStatusCode.OK: _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Gets content if this response is OK
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
    }
}
