/*
 * Typed result of the archive download. On 200 OK, Content holds an empty GetOKContent marker and
 * the body is not touched. On 404 the body is parsed into an empty GetNotFoundContent, and other
 * statuses leave Content null. The result is cached after the first read.
 */
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download.FileByName
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class GetNotFoundContent : ResponseContent
    {
        
    }

    /// <summary>
    /// Carries no fields, so it only signals success.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        
    }

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {           
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // The archive is binary; read RawContent directly for the file.
                        this._typedContent = new GetOKContent();
                        break;
                    // The 404 body is still read and deserialized, though the target type has no
                    // properties to fill.
                    case System.Net.HttpStatusCode.NotFound:
                        this._typedContent = this.RawContent.ReadAsAsync<GetNotFoundContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
    
                    default:
                    break;
                }

                return this._typedContent;
            }
        }
        /// <summary>
        /// Checking ContentOK for null tells a successful download apart from 404 and other
        /// statuses.
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
        public virtual GetNotFoundContent ContentNotFound => this.Content as GetNotFoundContent;
    }
    #pragma warning restore 1591
}
