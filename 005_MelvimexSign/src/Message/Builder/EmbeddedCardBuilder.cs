/*
 * Builds the embedded card markup for a message's sign documents by awaiting the embedded card
 * retrieval service and returning its string unchanged. The builder adds no handling of its own,
 * so errors from the service, such as EmbeddedCardRetrievalException, reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Sign.Message.Builder.Contracts;
using Melvimex.Sign.Message.Service.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Builder
{
    public class EmbeddedCardBuilder : IEmbeddedCardBuilder
    {
        private readonly IEmbeddedCardRetrievalService _embeddedCardRetrievalService;

        public EmbeddedCardBuilder(IEmbeddedCardRetrievalService embeddedCardRetrievalService)
        {
            _embeddedCardRetrievalService = embeddedCardRetrievalService;
        }

        public async Task<string> Build(IEnumerable<DocumentViewModel> documents, Guid melvimexMessageId)
        {
            var embeddedCard = await _embeddedCardRetrievalService.RetrieveEmbeddedCards(documents, melvimexMessageId);

            return embeddedCard;
        }
    }
}
