/*
 * Posts a file's stream, length and name to the sign document API under an account, then builds
 * the local document model from a successful response. Every failure leaves as a
 * DocumentUploadException. An error response carries the server message, and any other exception
 * is wrapped as the inner exception.
 */
using System;
using Melvimex.Accounts;
using Melvimex.Communication.Api;
using Melvimex.Communication.Sign.Resources.Document;
using Melvimex.Core.FileSystem.Model.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Factory.Contracts;
using Melvimex.Sign.Document.Service.Contracts;
using System.Threading.Tasks;
using Melvimex.Sign.Document.Model;

namespace Melvimex.Sign.Document.Service
{
    public class DocumentUploadService : IDocumentUploadService
    {
        private readonly IApiService _apiService;
        private readonly IDocumentFactory _documentFactory;

        public DocumentUploadService(IApiService apiService, IDocumentFactory documentFactory)
        {
            _apiService = apiService;
            _documentFactory = documentFactory;
        }

        public async Task<Model.Document> UploadDocument(IFile file, IAccount account)
        {
            try
            {
                var response = await _apiService.Request(apiClient =>
                    apiClient.Sign.Document.Post(new PostRequestParameter
                    {
                        ContentStream = file.Stream,
                        ContentLength = file.Stream.Length,
                        ContentName = file.Name
                    }), account);

                if (response.IsOK)
                {
                    return _documentFactory.Make(response.ContentOK.Document);
                }

                // Missing error content or a missing message gives a null message, which the
                // exception replaces with its default.
                throw new DocumentUploadException(response.ContentError?.Message);
            }
            catch (DocumentUploadException)
            {
                // Rethrown unchanged, so the error-response exception is not wrapped a second time
                // by the catch below.
                throw;
            }
            catch (System.Exception e)
            {
                // This also wraps a DocumentInvalidException from the factory, so callers see an
                // upload exception with the default message instead.
                throw new DocumentUploadException(null, e);
            }
        }
    }
}
