namespace Melvimex.Communication.Api.Resources.Signup.Create {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    
    /// <summary>
    /// A response which can either  
    /// contain content, headers and http status  
    /// or  
    /// an exception which was  
    /// thrown by the api client library.
    /// </summary>
    /// 201 no response body
    public class PostResponse : Melvimex.Communication.Api.Base.Response {
    }
}
