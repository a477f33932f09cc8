using System;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Sign.Resources.Document.Id;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;
using Document = Melvimex.Sign.Document.Model.Document;

namespace Melvimex.Sign.Document.Service
{
    /// <summary>
    /// The document retrieval service, is used to get an up to date version of a document related to the user
    /// </summary>
    public class DocumentRetrievalService : IDocumentRetrievalService
    {
        /// <summary>
        /// The API service
        /// </summary>
        private readonly IApiService _apiService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiService">The API Service to inject</param>
        public DocumentRetrievalService(IApiService  apiService)
        {
            _apiService = apiService;
        }

        /// <summary>
        /// Gets an up to date document from a given uuid and account
        /// </summary>
        /// <param name="uuid">The uuid which determines the document</param>
        /// <param name="account">The account related to the document</param>
        public async Task<GetOKContent> Get(string uuid, IAccount account)
        {
            try
            {
                // The uuid is passed on as given; a null or empty uuid is not checked here.
                var response = await _apiService.Request(apiClient => apiClient.Sign.Document.Id.Get(uuid), account);
              
                // The status code goes into the message so failed fetches can be traced.
                return response.IsOK
                    ? response.ContentOK
                    : throw new DocumentRetrievalException($"Failed to fetch document with uuid {uuid}, http status: {response.StatusCode}");
            }
            catch (System.Exception e)
            {
                // This also wraps the non-OK exception thrown just above, so callers see one type
                // with the status code in its inner exception.
                throw new DocumentRetrievalException($"Failed to fetch document with uuid {uuid}", e);
            }
        }
    }
}
