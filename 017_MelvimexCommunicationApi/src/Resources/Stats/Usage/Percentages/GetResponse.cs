/*
 * Wraps a percentages stats reply. On first access with an OK status, Content deserializes the raw
 * body into GetOKContent, blocking the calling thread until it is read, and caches the result. For
 * any other status it returns null, and so does ContentOK.
 */
namespace Melvimex.Communication.Api.Resources.Stats.Usage.Percentages
{
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Base;
    using Models;
    
    /// <summary>
	/// Response of GET Get Percentages
	/// </summary>
	public class GetResponse:Response
    {
        private ResponseContent _typedContent;

		public override ResponseContent Content
		{
			get
			{
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }
                
				switch(this.StatusCode)
				{
					case HttpStatusCode.OK: this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				
				    default: break;
				};
				return this._typedContent;
			}
		}
		
		public virtual GetOKContent ContentOK
		{
			get
			{
				return this.Content as GetOKContent;
			}
		}
    }
}
