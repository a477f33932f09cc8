namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksSignupUuidOrLeaveToken
{
  /// <summary>
  /// OK
  /// </summary>
  public partial class PostResponse : Melvimex.Communication.Api.Base.Response
  {
   }
}
