/*
 * Reply to deleting one scheduled absence; it adds nothing to the base response fields.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.ScheduledAbsences.ScheduledAbsenceUuid
{
    public class DeleteResponse : Response
    {
        
    }
    
}
