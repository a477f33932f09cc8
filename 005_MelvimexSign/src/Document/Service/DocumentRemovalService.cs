using System;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Sign.Resources.Document.Id;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;

namespace Melvimex.Sign.Document.Service
{
    using Document = Melvimex.Sign.Document.Model.Document;
    /// <summary>
    /// The service handling document removal
    /// </summary>
    public class DocumentRemovalService : IDocumentRemovalService
    {
        /// <summary>
        /// The API service
        /// </summary>
        private readonly IApiService _apiService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiService">The API Service to instantiate</param>
        public DocumentRemovalService(IApiService  apiService)
        {
            _apiService = apiService;
        }
        
        /// <summary>
        /// Removes a determined document
        /// </summary>
        /// <param name="document">The document to remove</param>
        /// <param name="account">The account which has requirements on which API to use</param>
        public async Task RemoveDocument(Document document, IAccount account)
        {
            try
            {
                // The delete goes through the account's API setup; the response body is never
                // read.
                var response =
                    await _apiService.Request(apiClient => apiClient.Sign.Document.Id.Delete(document.Uuid), account);
                
                // The non-OK exception thrown here is caught below and wrapped a second time.
                if (!response.IsOK)
                {
                    throw new DocumentRemovalException();
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, including a null document, reaches the caller as a
                // DocumentRemovalException.
                throw new DocumentRemovalException(ex);
            }
        }
    }
}
