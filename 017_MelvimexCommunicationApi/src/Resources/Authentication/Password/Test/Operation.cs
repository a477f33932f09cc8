namespace Melvimex.Communication.Api.Resources.Authentication.Password.Test
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
}
