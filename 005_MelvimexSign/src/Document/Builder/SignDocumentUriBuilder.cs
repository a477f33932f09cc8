/*
 * Builds absolute web-app URIs for signing, preparing and viewing a document, and for the signing
 * overview, by filling placeholders in shared string templates. Each method reads the configured
 * web-app host fresh from the options monitor, so a changed configuration applies to the next call
 * without rebuilding the object.
 */
using System;
using Microsoft.Extensions.Options;
using Melvimex.Configuration;
using Melvimex.Sign.Document.Builder.Contracts;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Properties;

namespace Melvimex.Sign.Document.Builder
{
    public class SignDocumentUriBuilder : ISignDocumentUriBuilder
    {
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;

        public SignDocumentUriBuilder(IOptionsMonitor<SystemConfiguration> systemConfiguration)
        {
            _systemConfiguration = systemConfiguration;
        }

        /// <summary>
        /// Fills {hostName} and {documentUuid}. A null document or Document gives a null uuid, and
        /// string.Replace with a null value removes the placeholder instead of failing. new Uri
        /// throws if the result is not a valid absolute URI.
        /// </summary>
        public Uri BuildSignUri(DocumentViewModel document)
        {
            var signUri = SharedPropertyProvider.SignDocumentUriTemplate;

            // Trailing slashes are trimmed from the host, so "host/" and "host//" both become
            // "host" before they are inserted.
            signUri = signUri
                .Replace("{hostName}", _systemConfiguration.CurrentValue.MelvimexWebApp.TrimEnd('/'))
                .Replace("{documentUuid}", document?.Document?.Uuid);

            return new Uri(signUri);
        }

        public Uri BuildPrepareUri(DocumentViewModel document)
        {
            var signUri = SharedPropertyProvider.PrepareDocumentUriTemplate;

            signUri = signUri
                .Replace("{hostName}", _systemConfiguration.CurrentValue.MelvimexWebApp.TrimEnd('/'))
                .Replace("{documentUuid}", document?.Document?.Uuid);

            return new Uri(signUri);
        }

        public Uri BuildSignOverviewUri()
        {
            var signOverviewUri = SharedPropertyProvider.SignOverviewUriTemplate;

            signOverviewUri = signOverviewUri
                .Replace("{hostName}", _systemConfiguration.CurrentValue.MelvimexWebApp.TrimEnd('/'));

            return new Uri(signOverviewUri);
        }

        public Uri BuildViewUri(DocumentViewModel document)
        {
            var signUri = SharedPropertyProvider.ViewDocumentUriTemplate;

            signUri = signUri
                .Replace("{hostName}", _systemConfiguration.CurrentValue.MelvimexWebApp.TrimEnd('/'))
                .Replace("{documentUuid}", document?.Document?.Uuid);

            return new Uri(signUri);
        }
    }
}
