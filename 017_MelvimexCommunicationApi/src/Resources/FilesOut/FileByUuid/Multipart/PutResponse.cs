/*
 * Wraps the multipart PUT response and parses a 200 body into PutOKContent on first access.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Base;
using System.Net;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart
{
    public class PutResponse : Response
    {
        private Api.Base.ResponseContent _typedContent;
        public override Api.Base.ResponseContent Content
        {
            
            get
            {
                // Only a non-null parse is cached; for other statuses each access re-evaluates the
                // switch and returns null.
                if (this._typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and deserialized;
                        // ConfigureAwait(false) avoids resuming on a captured context during that
                        // wait.
                        this._typedContent = base.RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return this._typedContent;
            }
        }
        public virtual PutOKContent ContentOK
        {
            get { return this.Content as PutOKContent; }
        }
        public PutResponse()
        {
        }
    }
}
