/*
 * Body of a 200 reply to the document upload, read by PostResponse.Content. The JSON key
 * documentDto fills Document, and reviewers and signers each fill a collection of
 * DocumentRecipient. A 400 reply is read as ErrorContent instead.
 */
namespace Melvimex.Communication.Sign.Resources.Document;

using Api.Base;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Sign.Models;

public class PostOKContent : ResponseContent
{

    /// <summary>
    /// Geeft De DocumentModel, de ontvangers, vul velden, annotaties terug.
    /// </summary>
    [JsonProperty(PropertyName = "documentDto")]
    public Document Document { get; set; }

    [JsonProperty(PropertyName = "reviewers")]
    public ICollection<DocumentRecipient> Reviewers { get; set; }

    [JsonProperty(PropertyName = "signers")]
    public ICollection<DocumentRecipient> Signers { get; set; }

}
