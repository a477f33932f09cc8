using System;
using System.Linq;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Drafts.Validation
{
  ///<summary>
  ///Response content for the method Put on a successfull request.
  ///</summary>
  public class PutAcceptedContent:Melvimex.Communication.Api.Base.ResponseContent
  {
    ///<summary>
    ///The validation result of the draft message.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("validDraft")]
    public bool ValidDraft{ get; set;} 
    /// <summary>
    /// ValidDraft is a non-nullable bool, so a body without "validDraft" deserializes to false and
    /// this required check still receives a value.
    /// </summary>
    public static Melvimex.Communication.Api.Base.ValidatorBase ValidDraft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    ///<summary>
    ///The collection of message violations.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("violations",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Violation> Violations{ get; set;} 
    /// <summary>
    /// Validate does not call this validator. A missing "violations" key leaves the property null,
    /// because null values are ignored.
    /// </summary>
    public static Melvimex.Communication.Api.Base.ValidatorArray Violations_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(default(int?), default(int?), false, false);
    ///<summary>
    ///The collection of resource classification validation.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("classifications",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntitySystemClassification> Classifications{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray Classifications_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(default(int?), default(int?), false, false);
    ///<summary>
    ///Validates the object along validation rules specified in the specification.
    ///</summary>
    public bool Validate()
    {
      // Only ValidDraft is checked. Violations and Classifications are accepted whatever they
      // hold.
      return ValidDraft_Validator.Validate(ValidDraft);
    }
  }
  ///<summary>
  ///Response content for the method Put on a successfull request.
  ///</summary>
  public class PutOKContent:Melvimex.Communication.Api.Base.ResponseContent
  {
    ///<summary>
    ///The validation result of the draft message.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("validDraft")]
    public bool ValidDraft{ get; set;} 
    /// <summary>
    /// ValidDraft is a non-nullable bool, so a body without "validDraft" deserializes to false and
    /// this required check still receives a value.
    /// </summary>
    public static Melvimex.Communication.Api.Base.ValidatorBase ValidDraft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    ///<summary>
    ///The collection of message violations.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("violations",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Violation> Violations{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray Violations_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(default(int?), default(int?), false, false);
    ///<summary>
    ///The collection of resource classification validation.
    ///</summary>
    [Newtonsoft.Json.JsonPropertyAttribute("classifications",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntitySystemClassification> Classifications{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray Classifications_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(default(int?), default(int?), false, false);
    ///<summary>
    ///Validates the object along validation rules specified in the specification.
    ///</summary>
    public bool Validate()
    {
      // Only ValidDraft is checked. Violations and Classifications are accepted whatever they
      // hold.
      return ValidDraft_Validator.Validate(ValidDraft);
    }
  }
  ///<summary>
  ///Request parameters for the Put method.
  ///</summary>
  public class PutRequestParameter
  {
    [Newtonsoft.Json.JsonPropertyAttribute("draft")]
    public Melvimex.Communication.Api.Models.DraftRequest Draft{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorBase Draft_Validator=new Melvimex.Communication.Api.Base.ValidatorBase(true);
    /// <summary>
    /// With NullValueHandling.Ignore, a null collection is left out of the JSON rather than written
    /// as null.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("notificationSuppressions",NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
    public System.Collections.Generic.ICollection<string> NotificationSuppressions{ get; set;} 
    public static Melvimex.Communication.Api.Base.ValidatorArray NotificationSuppressions_Validator=new Melvimex.Communication.Api.Base.ValidatorArray(0, default(int?), false, true);
    /// <summary>
    /// Callers use this copy for extra top-level JSON keys. The private extension-data dictionary
    /// is what Newtonsoft.Json actually reads and writes.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public System.Collections.Generic.Dictionary<string,object> AdditionalProperties{ get; set;} 
    [Newtonsoft.Json.JsonExtensionData]
    private System.Collections.Generic.Dictionary<string,object> _additionalProperties{ get; set;} 
    /// <summary>
    /// After deserialization, unknown JSON keys collected in the extension data are copied out. A
    /// later edit to AdditionalProperties does not change the private dictionary until the next
    /// serialization.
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
    /// Before serialization, the public dictionary is copied into the extension data so its entries
    /// are written as top-level JSON properties. When it is null, any earlier extension data is
    /// left as it was.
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
      // Only the presence of Draft is checked here. NotificationSuppressions is not validated by
      // this method.
      return Draft_Validator.Validate(Draft);
    }
  }
  ///<summary>
  ///The response class for the Put method.
  ///</summary>
  public class PutResponse:Melvimex.Communication.Api.Base.Response
  {
    ///<summary>
    ///Gets the response content, this content is automatically deserialized to a type that is associated with the actual status code.
    ///</summary>
    private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
    /// <summary>
    /// The typed body is deserialized once and cached. The raw content is consumed by that first
    /// read.
    /// </summary>
    public override Melvimex.Communication.Api.Base.ResponseContent Content
    {
      get
      {
        // A null cache means either no read yet or a status with no mapped type. For unmapped
        // statuses the switch runs again on each access and returns null.
        if(_typedContent != null)
        {
          return _typedContent;
        }
        switch(StatusCode)
        {
        case System.Net.HttpStatusCode.OK:
          // The read blocks synchronously on the async read. ConfigureAwait(false) keeps the
          // continuation off a captured context, so this does not deadlock on a UI or ASP.NET
          // context.
          _typedContent=RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
          break;
        case System.Net.HttpStatusCode.Accepted:
          _typedContent=RawContent.ReadAsAsync<PutAcceptedContent>().ConfigureAwait(false).GetAwaiter().GetResult();
          break;
        }
        return _typedContent;
      }
    }
    ///<summary>
    ///Gets the response content for the expected return type:
    ///200
    ///</summary>
    public virtual PutOKContent ContentOK
    {
      get
      {
        // This returns null for any status other than 200, including 202.
        return Content as PutOKContent;
      }
    }
    ///<summary>
    ///Gets the response content for the expected return type:
    ///202
    ///</summary>
    public virtual PutAcceptedContent ContentAccepted
    {
      get
      {
        // This returns null for any status other than 202.
        return Content as PutAcceptedContent;
      }
    }
  }
  ///<summary>
  ///Type for the resource `drafts/validation`.
  ///</summary>
  public class ValidationResourceType
  {
    private readonly ApiClient proxy;
    /// <summary>
    /// Instances are created only through ApiClient, which supplies the shared HttpClient, the
    /// token and the hooks.
    /// </summary>
    internal ValidationResourceType(ApiClient proxy)
    {
      this.proxy=proxy;
    }
    public string Url
    {
      get
      {
        return "drafts/validation";
      }
    }
    ///<summary>
    ///Validate a message.
    ///</summary>
    public virtual async System.Threading.Tasks.Task<PutResponse> Put(PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
    {
      // The path is relative and resolves against the HttpClient's BaseAddress.
      var path_="drafts/validation";
      var request_=new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), path_);
      // The token is checked before anything is sent. A null or empty token throws here instead of
      // producing an unauthenticated request.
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
          // HttpRequestHeaders.Add throws for content headers such as Content-Type, and for
          // invalid header values.
          request_.Headers.Add(headerKeyValue.Key, headerKeyValue.Value);
        }
      }
      // A failed validation only notifies the hook. The request is still sent, and without a hook
      // no validation runs at all.
      if(proxy.OnValidationError != null && !contentBody.Validate())
      {
        proxy.OnValidationError(contentBody);
      }
      // The body is serialized lazily when the request is sent, so OnSerializing runs then and not
      // here.
      request_.Content=new System.Net.Http.ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
      // The default token factory is consulted only when the caller passed no token, and it can
      // see the request it is built for.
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
      // The response is not disposed here. The returned object keeps its content stream for the
      // lazy Content read.
      return new PutResponse{StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase};
    }
  }
}
