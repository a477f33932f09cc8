/*
 * Delete reply type; it declares no typed content of its own.
 */
namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
  using System.Net.Http;
  
  using Melvimex.Communication.Api.Base;

  public class DeleteResponse : Response
  {
  }
} 
