using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Accounts.Rekey
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        
    }
    #pragma warning restore 1591
}
