/*
 * Types a picture-delete reply as a bare Response, adding no members or parsing of its own.
 */
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Picture
{
    using Melvimex.Communication.Api.Base;
    public class DeleteResponse : Response
    {
    }

}
