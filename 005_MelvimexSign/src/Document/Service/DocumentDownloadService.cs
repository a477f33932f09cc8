using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Sign.Resources.Document.Id.Original;
using Melvimex.Communication.Sign.Resources.Document.Id.Signed;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Sign.Document.Exception;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Document.Service.Contracts;
using File = Melvimex.Sign.Document.Model.File;

namespace Melvimex.Sign.Document.Service
{
    /// <summary>
    /// The document download service is used to download determined documents
    /// All of the downloaded documents will be transformed to a file
    /// </summary>
    public class DocumentDownloadService : IDocumentDownloadService
    {
        /// <summary>
        /// The API service
        /// </summary>
        private readonly IApiService _apiService;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiService">The API Service for communicating with our API</param>
        public DocumentDownloadService(IApiService  apiService)
        {
            _apiService = apiService;
        }

        /// <summary>
        /// Downloads the original document
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="account">The account</param>
        /// <param name="downloadGrantToken">The download grant token</param>
        public async Task<File> DownloadOriginalDocument(Document.Model.Document document, IAccount account, string downloadGrantToken)
        {
            // Every failure, including the non-OK case thrown just below, ends up wrapped in a
            // second DocumentDownloadException by the catch, with the first as its inner
            // exception.
            try
            {
                var response = await _apiService
                    .Request(apiClient => apiClient.Sign.Document.Id.Original.Get(document.Uuid, downloadGrantToken), account);

                if (!response.IsOK)
                {
                    throw new DocumentDownloadException();
                }
                
                // The stream is handed to the File unread; the caller owns it and decides when it
                // is consumed and disposed.
                var fileStream = await response.RawContent.ReadAsStreamAsync();
                // The file takes the document's own name, whichever of the three variants was
                // downloaded.
                return  new File(fileStream, document.Name);
            }
            catch (System.Exception e)
            {
                throw new DocumentDownloadException(null, e);
            }
        }
        
        /// <summary>
        /// Downloads the report of the document
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="account">The account</param>
        /// <param name="downloadGrantToken">The download grant token</param>
        public async Task<File> DownloadReport(Document.Model.Document document, IAccount account, string downloadGrantToken)
        { 
            try
            {
                // The report is fetched from the Validate resource.
                var response = await _apiService
                    .Request(apiClient => apiClient.Sign.Document.Id.Validate.Get(document.Uuid, downloadGrantToken), account);
                
                if (!response.IsOK)
                {
                    throw new DocumentDownloadException();
                }
                
                var fileStream = await response.RawContent.ReadAsStreamAsync();
                // The report file takes the same name as the document, so callers that save both
                // must tell them apart.
                return  new File(fileStream, document.Name);
            }
            catch (System.Exception e)
            {
                throw new DocumentDownloadException(null, e);
            }
        }
        
        /// <summary>
        /// Downloads the signed document
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="account">The account</param>
        /// <param name="downloadGrantToken">The download grant token</param>
        public async Task<File> DownloadSignedDocument(Document.Model.Document document, IAccount account, string downloadGrantToken)
        {
            try
            {
                // The signed copy needs the same download grant token as the original.
                var response = await _apiService
                    .Request(apiClient => apiClient.Sign.Document.Id.Signed.Get(document.Uuid, downloadGrantToken), account);
                
                if (!response.IsOK)
                {
                    throw new DocumentDownloadException();
                }
                
                var fileStream = await response.RawContent.ReadAsStreamAsync();
                // Named after the document, the same as the original download.
                return  new File(fileStream, document.Name);
            }
            catch (System.Exception e)
            {
                // Wraps any failure, including a null document or a non-OK status, in a
                // DocumentDownloadException.
                throw new DocumentDownloadException(null, e);
            }
        }
    }
}
