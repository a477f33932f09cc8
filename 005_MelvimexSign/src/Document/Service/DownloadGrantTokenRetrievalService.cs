using System;
using System.Net;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;

namespace Melvimex.Sign.Document.Service
{
    /// <summary>
    /// The download grant token retrieval service, which allows supplying the iframe dialogs with a 
    /// method to download files
    /// </summary>
    public class DownloadGrantTokenRetrievalService : IDownloadGrantTokenRetrievalService
    {
        /// <summary>
        /// The API Service
        /// </summary>
        private readonly IApiService _apiService;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiService">The API Service to update</param>
        public DownloadGrantTokenRetrievalService(IApiService  apiService)
        {
            _apiService = apiService;
        }
        
        /// <summary>
        /// Retrieves the supplied download grant token based on the given access and account
        /// </summary>
        /// <param name="access">The access</param>
        /// <param name="account">The account</param>
        public async Task<string> RetrieveDownloadGrantToken(IAccess access, IAccount account)
        {
            try
            {
                // A grant is requested only with full access and a non-empty access grant;
                // anything less fails before any request is made.
                if (!access.FullAccess || string.IsNullOrEmpty(access.AccessGrant))
                    throw new DownloadGrantTokenRetrievalException(null, new ArgumentException("AccessRight incomplete"));

                // The grant is obtained by posting the access grant to the download resource of
                // the share.
                var response = await _apiService.Request(apiClient
                    => apiClient
                        .SharesIn.InShareUuid.Download.Post(
                            access.ShareId, 
                            new PostRequestParameter{ Token = access.AccessGrant }), account);

                if (!response.IsOK)
                {
                    // On 401 the stored access is reset and null is returned instead of an
                    // exception, so callers must handle a null token.
                    if (response.StatusCode.Equals(HttpStatusCode.Unauthorized))
                    {
                        // Awaited before returning, so the reset is complete when the caller
                        // receives null.
                        await access.Reset();
                        return null;
                    }
                    
                    throw new DownloadGrantTokenRetrievalException();
                }

                return response.ContentOK.Token;
            }
            catch (System.Exception e)
            {
                // Every failure, including the guard and non-OK exceptions above, is wrapped once
                // more here, so callers catch only this type.
                throw new DownloadGrantTokenRetrievalException(null, e);
            }
        }
    }
}
