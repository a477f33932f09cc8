/*
 * Body of a 200 reply to GET api/v1/document/{uuid}, read by GetResponse.Content through the JSON
 * formatter. The JSON key documentDto fills Document, and reviewers and signers each fill a
 * collection of DocumentRecipient.
 */
namespace Melvimex.Communication.Sign.Resources.Document.Id;

using Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Sign.Models;
using System.Net.Http;

public class GetOKContent : ResponseContent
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
