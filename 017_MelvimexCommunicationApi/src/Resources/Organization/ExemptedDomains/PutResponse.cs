/*
 * Declares no members, so it exposes only what Response defines.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.ExemptedDomains;

public class PutResponse: Response
{
}
