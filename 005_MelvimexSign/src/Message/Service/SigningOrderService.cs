/*
 * Talks to the signing API about signing order and works out which recipients get no signature
 * request mail. SetSigningOrder turns each document view model into a per-document order, with
 * items only where signing order is enabled, and posts them all in one request. Any failure comes
 * out as SigningOrderSetException. GetNotificationSuppressionsList works only on the view models
 * and calls no API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Models.Exceptions;
using Melvimex.Communication.Sign.Models;
using Melvimex.Communication.Sign.Resources.SigningOrders;
using Melvimex.Communication.Sign.Resources.SigningOrders.Orders;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Message.Exception;
using Melvimex.Sign.Message.Service.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Service
{
    public class SigningOrderService : ISigningOrderService
    {
        private readonly IApiService _apiService;

        public SigningOrderService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task SetSigningOrder(IAccount account, IEnumerable<DocumentViewModel> documents)
        {
            // Documents without signing order send a null item list, so only their Uuid is posted.
            // In an enabled document every recipient becomes an item, and any type other than
            // Signer is sent as Reviewer. Each such recipient needs a signing order, since Value
            // throws when it is empty.
            var documentSigningOrders = documents.Select(doc => new DocumentSigningOrder
            {
                Uuid = doc.Document.Uuid,
                SigningOrderItems = doc.IsSigningOrderEnabled ? doc.Recipients.Select(rec => new SigningOrderItem
                {
                    SigningOrder = rec.SigningOrder.Value,
                    EmailAddress = rec.Email,
                    Role = rec.Type == RecipientType.Signer
                        ? EDocumentRecipientRole.Signer
                        : EDocumentRecipientRole.Reviewer
                }).ToList() : null
            });

            // The projection above is deferred and only runs at ToList inside this try, so a
            // failure while building items is also wrapped.
            try
            {
                var response = await _apiService.Request<PostResponse>(
                    apiClient => apiClient.Sign.SigningOrders.Post(
                        new PostRequestParameter
                        {
                            SigningOrders = documentSigningOrders.ToList()
                        }, null, HttpCompletionOption.ResponseContentRead
                    ),
                    account
                );

                if (!response.IsOK)
                {
                    throw new SigningOrderSetException(response.ReasonPhrase);
                }
            }
            catch (System.Exception exception)
            {
                // Every exception is rethrown as a new SigningOrderSetException with the default
                // message and the original as inner exception. This includes the
                // SigningOrderSetException raised for a non-OK response.
                throw new SigningOrderSetException(null, exception);
            }
        }

        /// <summary>
        /// Returns a list of email addresses which should not receive a signature request mail notification
        /// The rules are:
        /// 1. sign order is not enabled -> notify everyone
        /// 2. sign order is enabled -> only notify the recipients whose signing order is not after the first signer in the signing order
        /// </summary>
        /// <returns>a list of email addresses to suppress</returns>
        public IEnumerable<string> GetNotificationSuppressionsList(IEnumerable<DocumentViewModel> documents)
        {
            // Collects the notified emails. For a document without signing order, all its
            // recipients are notified. For an ordered document, only those whose SigningOrder is
            // no later than the lowest signer's are notified. Example: reviewer A at 1, signer B
            // at 2 and signer C at 3 give a minimum of 2, so A and B are notified. A null
            // SigningOrder, or a document with no signers (Min then gives null), compares false
            // and is not notified.
            var docsWithNotificationsSuppressions = documents
                .SelectMany(doc => !doc.IsSigningOrderEnabled
                ? doc.Recipients.Select(rec => rec.Email)
                : doc.Recipients.Where(rec => rec.SigningOrder <=
                    doc.Recipients.Where(r => r.Type == RecipientType.Signer).Min(x => x.SigningOrder))
                    .Select(rec => rec.Email)
                )
                .Distinct()
                .ToList();

            // The result is every distinct recipient email across all documents minus the notified
            // set, so a recipient notified for any one document is never suppressed. In the
            // example only C is suppressed, unless another document notifies C. Except is
            // deferred, so the documents are read again each time the result is enumerated.
            return documents.SelectMany(d => d.Recipients.Select(r => r.Email))
                .Distinct()
                .Except(docsWithNotificationsSuppressions);
        }
    }
}
