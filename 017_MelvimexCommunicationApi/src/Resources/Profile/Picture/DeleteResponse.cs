/*
 * Result of the profile picture DELETE call, carrying only the Response base fields.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Headers;

using Melvimex.Communication.Api.Resources.Profile.Picture;

namespace Melvimex.Communication.Api.Resources.Profile.Picture
{
    public class DeleteResponse : Response
    {
    }
}
