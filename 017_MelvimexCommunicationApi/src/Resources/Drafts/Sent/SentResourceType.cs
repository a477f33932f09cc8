/*
 * Sends a draft to recipients by POSTing it as JSON to drafts/sent with a bearer token, and
 * returns the raw HTTP result. PostRequestParameter is the body and carries unknown JSON members
 * through AdditionalProperties. SentResourceType reads the token, validation callback,
 * cancellation factory and HttpClient from the shared ApiClient on each call. PostResponse adds no
 * members of its own; Post fills its status, headers, content and reason phrase from the reply.
 */
using System;
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Drafts.Sent
{
  ///<summary>
  ///Request parameters for the Post method.
  ///</summary>
  public class PostRequestParameter
  {
    /// <summary>
    /// No NullValueHandling is set here, so a null Draft serializes as "draft": null; a null
    /// NotificationSuppressions is omitted.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("draft")]
    public Melvimex.Communication.Api.Models.DraftRequest Draft{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorBase Draft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    [Newtonsoft.Json.JsonPropertyAttribute("notificationSuppressions",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<string> NotificationSuppressions{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray NotificationSuppressions_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(0, default(int?), false, true);
    /// <summary>
    /// Json.NET does not write this property. On serializing its entries are copied into
    /// _additionalProperties, which Json.NET emits as top-level members.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public System.Collections.Generic.Dictionary<string,object> AdditionalProperties{ get; set;} 
    [Newtonsoft.Json.JsonExtensionData]
    private System.Collections.Generic.Dictionary<string,object> _additionalProperties{ get; set;} 
    /// <summary>
    /// Copies unknown members captured on read into a new public dictionary; if none were captured,
    /// AdditionalProperties is left as it was.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      if(_additionalProperties != null)
      {
        AdditionalProperties=_additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
      }
    }
    /// <summary>
    /// Runs before writing; a null AdditionalProperties leaves the private map untouched.
    /// </summary>
    [System.Runtime.Serialization.OnSerializing]
    private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
    {
      if(AdditionalProperties != null)
      {
        _additionalProperties=AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
      }
    }
    ///<summary>
    ///Validates the object along validation rules specified in the specification.
    ///</summary>
    public bool Validate()
    {
      // Only Draft is checked, with the shared static Draft_Validator.
      return Draft_Validator.Validate(Draft);
    }
  }
  ///<summary>
  ///The response class for the Post method.
  ///</summary>
  public class PostResponse:Melvimex.Communication.Api.Base.Response
  {
    ///<summary>
    ///The response class for the Post method.
    ///</summary>
    public PostResponse()
    {
    }
  }
  ///<summary>
  ///Type for the resource `drafts/sent`.
  ///</summary>
  public class SentResourceType
  {
    private readonly ApiClient proxy;
    internal SentResourceType(ApiClient proxy)
    {
      this.proxy=proxy;
    }
    public string Url
    {
      get
      {
        return "drafts/sent";
      }
    }
    ///<summary>
    ///Send a message to one or more recipients.
    ///</summary>
    public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
    {
      var path_="drafts/sent";
      var request_=new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), path_);
      // Without a non-empty token the call throws before any request is built further or sent.
      if(!string.IsNullOrEmpty(proxy.OAuthAccessToken))
      {
        request_.Headers.Add("Authorization","Bearer " + proxy.OAuthAccessToken);
      }
      else
      {
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
      }
      if(null != additionalHeaders)
      {
        foreach(var headerKeyValue in additionalHeaders)
        {
          request_.Headers.Add(headerKeyValue.Key, headerKeyValue.Value);
        }
      }
      // Validate runs only when a callback exists, and a failed check does not stop the send.
      if(proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      request_.Content=new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
      // A caller's token takes precedence; the factory sees the request and may return null to
      // send without one.
      if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
      {
        cancellationToken=proxy.DefaultCancelTokenFactory(request_);
      }
      System.Net.Http.HttpResponseMessage response_;
      if(cancellationToken.HasValue)
      {
        response_=await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
      }
      else
      {
        response_=await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);
      }
      // Error statuses do not throw; the caller inspects StatusCode and reads RawContent itself.
      return new PostResponse{StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase};
    }
  }
}
