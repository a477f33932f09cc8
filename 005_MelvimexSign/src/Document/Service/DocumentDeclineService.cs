/*
 * Declines a document by posting its Uuid and the download grant token to the sign API, using the
 * account as the request's token owner. A response that is not OK raises an exception carrying the
 * id and status. Every exception from the call, including that one, is rewrapped, so callers only
 * ever receive DocumentDeclineException.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Document.Service.Contracts;

namespace Melvimex.Sign.Document.Service
{
    /// <inheritdoc cref="IDocumentDeclineService"/>
    public class DocumentDeclineService : IDocumentDeclineService
    {
        /// <summary>
        /// {0} is filled with the document Uuid and {1} with the response status code.
        /// </summary>
        private const string ErrorMessageHttpStatus = "Failed to decline signing of document with id {0}, http status: {1}";

        private readonly IApiService _apiService;

        public DocumentDeclineService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task Decline(Model.Document document, Accounts.IAccount account, string downloadGrantToken)
        {
            try
            {
                // The cast requires the account to implement ITokenOwner. If it does not, the cast
                // exception is wrapped by the catch below.
                var response =
                    await _apiService.Request(apiClient => apiClient.Sign.Document.Id.Decline.Post(document.Uuid, downloadGrantToken), (ITokenOwner) account);

                if (!response.IsOK)
                {
                    throw new DocumentDeclineException(
                        string.Format(DocumentDeclineService.ErrorMessageHttpStatus, document.Uuid, response.StatusCode));
                }
            }
            catch (System.Exception innerException)
            {
                // This also catches the status exception thrown above. That exception ends up as
                // the inner exception, and the outer message is the default text.
                throw new DocumentDeclineException(innerException: innerException);
            }
        }
    }
}
