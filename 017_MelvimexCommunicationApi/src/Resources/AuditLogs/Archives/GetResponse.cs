/*
 * Typed result of an audit log archive listing: a 200 OK body is parsed into a collection of
 * archive entities the first time Content is read, and that object is kept for later reads.
 */
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Archives
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// The JSON key comes from the attribute, so renaming the property does not change what is
        /// read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("archives")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntityAuditLogArchive> Archives { get; set; }
    
        /// <summary>
        /// Content does not call this, so callers run it themselves after parsing.
        /// </summary>
        public bool Validate()
        {
            return
                Archives_Validator.Validate(this.Archives);
        }
    
        public static Melvimex.Communication.Api.Base.ValidatorArray Archives_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
    }

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {           
                // Non-200 statuses cache nothing and yield null on each read.
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Waits synchronously for the JSON read and deserialization.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
    
                    default:
                    break;
                }

                return this._typedContent;
            }
        }
        /// <summary>
        /// Null for every status other than 200 OK.
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
    }
    #pragma warning restore 1591
}
