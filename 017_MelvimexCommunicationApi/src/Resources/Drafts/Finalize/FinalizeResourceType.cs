/*
 * Finalizes a draft by POSTing it as JSON to drafts/finalize with a bearer token, and returns the
 * unparsed HTTP result. FinalizeResourceType reads the token, validation callback, cancellation
 * factory, HttpClient and await setting from the shared ApiClient on every call.
 * PostRequestParameter is the request body, and its Validate result only feeds the client's
 * callback. PostConflictContent and PostOKContent model reply payloads, each with static
 * validators shared by all instances.
 */
using System;
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Drafts.Finalize
{
  ///<summary>
  ///Type for the resource `drafts/finalize`.
  ///</summary>
  public class FinalizeResourceType
  {
    private readonly ApiClient proxy;
    internal FinalizeResourceType(ApiClient proxy)
    {
      this.proxy=proxy;
    }
    /// <summary>
    /// Post uses its own path literal rather than this property, so a route change has to be made
    /// in both places.
    /// </summary>
    public string Url
    {
      get
      {
        return "drafts/finalize";
      }
    }
    ///<summary>
    ///Finalize a message and mail the content location link to the receiver.
    ///</summary>
    public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
    {
      // The path is relative, so the request resolves only when proxy.Client has a BaseAddress;
      // HttpClient throws otherwise.
      var path_="drafts/finalize";
      var request_=new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), path_);
      // A null or empty token throws here, before any headers are added or anything is sent.
      if(!string.IsNullOrEmpty(proxy.OAuthAccessToken))
      {
        request_.Headers.Add("Authorization","Bearer " + proxy.OAuthAccessToken);
      }
      else
      {
        throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
      }
      // A null map skips the loop; content header names such as Content-Type make
      // HttpRequestHeaders.Add throw.
      if(null != additionalHeaders)
      {
        foreach(var headerKeyValue in additionalHeaders)
        {
          request_.Headers.Add(headerKeyValue.Key, headerKeyValue.Value);
        }
      }
      // The && short-circuits, so Validate runs only when a callback is set; a failing body is
      // reported to the callback and then sent anyway.
      if(proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      // ObjectContent writes the JSON when the request is sent, which is when
      // PostRequestParameter's OnSerializing hook runs.
      request_.Content=new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
      // An explicit token always wins. The factory is asked only when none was passed, and it gets
      // the built request so it can choose per request.
      if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
      {
        cancellationToken=proxy.DefaultCancelTokenFactory(request_);
      }
      System.Net.Http.HttpResponseMessage response_;
      // ConfigAwait decides whether the continuation resumes on the captured synchronization
      // context.
      if(cancellationToken.HasValue)
      {
        response_=await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
      }
      else
      {
        response_=await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);
      }
      // The status is not checked, so error replies return normally, with the body still unread in
      // RawContent.
      return new PostResponse{StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase};
    }
  }
  ///<summary>
  ///Response content for the method Post on a failed request.
  ///</summary>
  public class PostConflictContent:Melvimex.Communication.Api.Base.ResponseContent
  {
    ///<summary>
    ///The validation result of the draft.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("validDraft")]
    public bool ValidDraft{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorBase ValidDraft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    ///<summary>
    ///Violations found in the draft.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("violations",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Violation> Violations{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray Violations_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(default(int?), default(int?), false, false);
    ///<summary>
    ///Validate a classification resource.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("classifications",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntitySystemClassification> Classifications{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray Classifications_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(default(int?), default(int?), false, false);
    ///<summary>
    ///Validates the object along validation rules specified in the specification.
    ///</summary>
    public bool Validate()
    {
      // Only ValidDraft is checked; a reply that omits validDraft leaves the bool false.
      return ValidDraft_Validator.Validate(ValidDraft);
    }
  }
  ///<summary>
  ///Response content for the method Post on a successfull request.
  ///</summary>
  public class PostOKContent:Melvimex.Communication.Api.Base.ResponseContent
  {
    ///<summary>
    ///ID of the conversation.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("conversation")]
    public string Conversation{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorString Conversation_Validator=new Melvimex.Communication.Api.Base.ValidatorString(default(int?), default(int?), null, true);
    ///<summary>
    ///Validates the object along validation rules specified in the specification.
    ///</summary>
    public bool Validate()
    {
      return Conversation_Validator.Validate(Conversation);
    }
  }
  ///<summary>
  ///Request parameters for the Post method.
  ///</summary>
  public class PostRequestParameter
  {
    /// <summary>
    /// Draft has no NullValueHandling setting, so a null draft is written as "draft": null, while a
    /// null NotificationSuppressions is left out.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("draft")]
    public Melvimex.Communication.Api.Models.DraftRequest Draft{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorBase Draft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    [Newtonsoft.Json.JsonPropertyAttribute("notificationSuppressions",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<string> NotificationSuppressions{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray NotificationSuppressions_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(0, default(int?), false, true);
    /// <summary>
    /// Json.NET skips this property itself, so its entries reach the wire only through the private
    /// extension map. For example, {"priority": 1} here is written as a top-level priority member
    /// beside draft.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public System.Collections.Generic.Dictionary<string,object> AdditionalProperties{ get; set;} 
    [Newtonsoft.Json.JsonExtensionData]
    private System.Collections.Generic.Dictionary<string,object> _additionalProperties{ get; set;} 
    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      // ToDictionary makes the public map a separate dictionary; when no unknown members were
      // read, AdditionalProperties keeps its prior value.
      if(_additionalProperties != null)
      {
        AdditionalProperties=_additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
      }
    }
    [System.Runtime.Serialization.OnSerializing]
    private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
    {
      // Refreshes the extension map just before writing. When AdditionalProperties is null, the
      // private map is left unchanged.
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
      return Draft_Validator.Validate(Draft);
    }
  }
}
