using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.Join
{
    public partial class PostResponse : Response
    {
    }
}
