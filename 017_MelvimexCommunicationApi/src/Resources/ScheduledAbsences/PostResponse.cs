/*
 * Reply to creating a scheduled absence; it adds no typed content, so callers read the base
 * response fields.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences
{
    public class PostResponse : Response
    {
        
    }
    
}
