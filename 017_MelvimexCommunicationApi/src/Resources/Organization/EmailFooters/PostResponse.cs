/*
 * Returned by the email-footers POST call, and declares no members of its own.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailFooters;

public class PostResponse: Response
{
}
