namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksSignupUuidOrLeaveToken
{
  /// <summary>
  /// Response message
  /// </summary>
  public partial class DeleteResponse : Melvimex.Communication.Api.Base.Response
  {
   }
}
