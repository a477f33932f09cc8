namespace Melvimex.Communication.Api.Resources.Signup.Business
{
  /// <summary>
  /// Default POST response.
  /// </summary>
  public partial class PostResponse : Melvimex.Communication.Api.Base.Response
  {
  }
}
