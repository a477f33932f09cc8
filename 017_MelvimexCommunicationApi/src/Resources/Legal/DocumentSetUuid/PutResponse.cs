/*
 * Result of the document set PUT, with no typed body parsing of its own.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Legal.DocumentSetUuid
{
    public class PutResponse : Response
    {

	}
} // end namespace
