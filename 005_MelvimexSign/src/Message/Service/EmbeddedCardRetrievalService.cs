/*
 * Requests the embedded card for a set of sign documents from the signing API. It builds one card
 * entry per document from the file name and document Uuid. It takes the account from the draft
 * message of the message's sign session and posts the request through the API service under that
 * account. The response body is returned as a string, and a response that is not OK raises
 * EmbeddedCardRetrievalException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models.Exceptions;
using Melvimex.Communication.Sign.Models;
using Melvimex.Communication.Sign.Resources.Card;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Message.Exception;
using Melvimex.Sign.Message.Service.Contracts;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Provider.Contracts;
using System;
using Melvimex.Sign.Document.Processor;

namespace Melvimex.Sign.Message.Service
{
    public class EmbeddedCardRetrievalService : IEmbeddedCardRetrievalService
    {
        private readonly IApiService _apiService;
        private readonly ISignSessionProvider _signSessionProvider;

        public EmbeddedCardRetrievalService(IApiService apiService, ISignSessionProvider signSessionProvider)
        {
            _apiService = apiService;
            _signSessionProvider = signSessionProvider;
        }

        public async Task<string> RetrieveEmbeddedCards(IEnumerable<DocumentViewModel> documents, Guid melvimexMessageId)
        {
            var postParameter = new PostRequestParameter()
            {
                CardDocumentInfos = new List<CardDocumentInfo>()
            };

            // When the message has no sign session, the account is null and is passed to the
            // request as null.
            var account = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId)?.MelvimexDraftMessage.GetAccount();

            // Each document view model needs both File and Document set, since both are read here
            // without a null check.
            documents.ToList().ForEach(x =>
            {
                postParameter.CardDocumentInfos.Add(new CardDocumentInfo
                {
                    Filename = x.File.FileName, 
                    Uuid = x.Document.Uuid
                });
            });

            // ResponseContentRead makes the call complete only after the whole response body has
            // been read.
            var response = await _apiService.Request(apiClient =>
                apiClient.Sign.Card.Post(postParameter, null, HttpCompletionOption.ResponseContentRead),
                account);

            if (!response.IsOK)
            {
                throw new EmbeddedCardRetrievalException();
            }

            return await response?.RawContent?.ReadAsStringAsync();
        }
    }
}
