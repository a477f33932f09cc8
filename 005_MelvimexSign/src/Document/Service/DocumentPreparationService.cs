using System;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Sign.Resources.Document.Id.Prepare;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Document.Service
{
    /// <summary>
    /// The document preparation service, is used to immediately prepare the document for signers and reviewers
    /// </summary>
    public class DocumentPreparationService : IDocumentPreparationService
    {
        /// <summary>
        /// The API Service
        /// </summary>
        private readonly IApiService _apiService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiService">The API service to instantiate</param>
        public DocumentPreparationService(IApiService apiService)
        {
            _apiService = apiService;
        }

        /// <summary>
        /// Prepares the document 
        /// </summary>
        /// <param name="documentViewModel">The view model containing the document to prepare</param>
        /// <param name="account">The account</param>
        public async Task<PostOKContent> Prepare(DocumentViewModel documentViewModel, IAccount account)
        {
            // These run outside the try, so a null Signers or Reviewers list throws
            // ArgumentNullException directly to the caller instead of a
            // DocumentPreparationException. Empty lists are sent as they are.
            var signers = documentViewModel.Signers.Select(r => r.Email).ToList();
            var reviewers = documentViewModel.Reviewers.Select(r => r.Email).ToList();
            
            try
            {
                // Only ArgumentException is wrapped below; other exceptions from the request reach
                // the caller unwrapped.
                var response = await _apiService
                    .Request(apiClient => apiClient.Sign.Document.Id.Prepare.Post(documentViewModel.Document.Uuid,
                        new PostRequestParameter{ Signers = signers, Reviewers = reviewers}), account);
                
                // A non-OK response becomes a preparation exception carrying the view model.
                return response.IsOK
                    ? response.ContentOK
                    : throw new DocumentPreparationException(documentViewModel);
            }
            catch (ArgumentException ae)
            {
                throw new DocumentPreparationException(documentViewModel, ae);
            }
        }
    }
}
