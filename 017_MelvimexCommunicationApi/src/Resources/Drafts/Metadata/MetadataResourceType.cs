using System;
using System.Linq;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Drafts.Metadata
{
  ///<summary>
  ///Type for the resource `drafts/metadata`.
  ///</summary>
  public class MetadataResourceType
  {
    private readonly ApiClient proxy;
    /// <summary>
    /// Instances are created only through ApiClient, which supplies the client, the token and the
    /// hooks.
    /// </summary>
    internal MetadataResourceType(ApiClient proxy)
    {
      this.proxy=proxy;
    }
    public string Url
    {
      get
      {
        return "drafts/metadata";
      }
    }
    ///<summary>
    ///Orginantes a conversation and retrieve the common metadata.
    ///</summary>
    public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
    {
      var path_="drafts/metadata";
      var request_=new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), path_);
      // A null or empty token throws before any network call.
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
          // HttpRequestHeaders.Add throws for content headers and for invalid values.
          request_.Headers.Add(headerKeyValue.Key, headerKeyValue.Value);
        }
      }
      // Validation failure only invokes the hook. The request still goes out.
      if(proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      request_.Content=new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
      // The default token factory is used only when the caller passed no token.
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
      // Content is deserialized lazily, on first access, according to the returned status code.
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
    /// <summary>
    /// A missing "validDraft" becomes false because the property is a non-nullable bool.
    /// </summary>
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
      // Only ValidDraft is checked. Violations and Classifications are not validated.
      return ValidDraft_Validator.Validate(ValidDraft);
    }
  }
  ///<summary>
  ///Response content for the method Post on a successfull request.
  ///</summary>
  public class PostOKContent:Melvimex.Communication.Api.Base.ResponseContent
  {
    ///<summary>
    ///The commonMetadata is end-to-end message metadata, passed from client-to-client that establishes relation and continuity between a series of related messages.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("metadata")]
    public Melvimex.Communication.Api.Models.CommonMetadata Metadata{ get; set;} 
    /// <summary>
    /// Metadata and ConversationId are both required, and Validate checks both.
    /// </summary>
    public static Melvimex.Communication.Api.Base.ValidatorBase Metadata_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    ///<summary>
    ///Conversation identifier.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("conversationId")]
    public string ConversationId{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorString ConversationId_Validator=new Melvimex.Communication.Api.Base.ValidatorString(default(int?), default(int?), null, true);
    ///<summary>
    ///Validates the object along validation rules specified in the specification.
    ///</summary>
    public bool Validate()
    {
      // ConversationId is checked only when Metadata passes, because && short-circuits.
      return Metadata_Validator.Validate(Metadata) && ConversationId_Validator.Validate(ConversationId);
    }
  }
  ///<summary>
  ///Request parameters for the Post method.
  ///</summary>
  public class PostRequestParameter
  {
    [Newtonsoft.Json.JsonPropertyAttribute("draft")]
    public Melvimex.Communication.Api.Models.DraftRequest Draft{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorBase Draft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    /// <summary>
    /// Null FilesInfo is omitted from the JSON, not sent as null.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("filesInfo",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.CommonFileInfo> FilesInfo{ get; set;} 
    /// <summary>
    /// Validate does not call this validator, so FilesInfo is never checked before sending.
    /// </summary>
    public static Melvimex.Communication.Api.Base.ValidatorArray FilesInfo_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(0, 50, false, true);
    /// <summary>
    /// Extra top-level JSON keys go through this public copy. Newtonsoft.Json reads and writes only
    /// the private extension-data dictionary.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public System.Collections.Generic.Dictionary<string,object> AdditionalProperties{ get; set;} 
    [Newtonsoft.Json.JsonExtensionData]
    private System.Collections.Generic.Dictionary<string,object> _additionalProperties{ get; set;} 
    /// <summary>
    /// After deserialization, unknown keys are copied into a new dictionary exposed publicly.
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
    /// Before serialization, extra keys are copied into the extension data. A null public
    /// dictionary leaves earlier extension data in place.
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
      // Only the presence of Draft is checked.
      return Draft_Validator.Validate(Draft);
    }
  }
  ///<summary>
  ///The response class for the Post method.
  ///</summary>
  public class PostResponse:Melvimex.Communication.Api.Base.Response
  {
    ///<summary>
    ///Gets the response content, this content is automatically deserialized to a type that is associated with the actual status code.
    ///</summary>
    private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
    /// <summary>
    /// The typed content is cached after the first read, which consumes RawContent.
    /// </summary>
    public override Melvimex.Communication.Api.Base.ResponseContent Content
    {
      get
      {
        if(_typedContent != null)
        {
          return _typedContent;
        }
        // Only 200 and 409 are mapped. Any other status yields null, and this switch is
        // re-evaluated on each access.
        switch(StatusCode)
        {
        case System.Net.HttpStatusCode.OK:
          // The read blocks on the async deserialization. ConfigureAwait(false) avoids resuming on
          // a captured synchronization context.
          _typedContent=RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
          break;
        case System.Net.HttpStatusCode.Conflict:
          _typedContent=RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
          break;
        }
        return _typedContent;
      }
    }
    ///<summary>
    ///Gets the response content for the expected return type:
    ///200
    ///</summary>
    public virtual PostOKContent ContentOK
    {
      get
      {
        // This returns null unless the status was 200.
        return Content as PostOKContent;
      }
    }
    ///<summary>
    ///Gets the response content for the expected return type:
    ///409
    ///</summary>
    public virtual PostConflictContent ContentConflict
    {
      get
      {
        // This returns null unless the status was 409.
        return Content as PostConflictContent;
      }
    }
  }
}
