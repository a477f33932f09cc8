/*
 * Empty base type for typed response bodies; it declares no members.
 */
namespace Melvimex.Communication.Api.Base
{
    public class ResponseContent
    {
        public ResponseContent()
        {
        }
    }
}
