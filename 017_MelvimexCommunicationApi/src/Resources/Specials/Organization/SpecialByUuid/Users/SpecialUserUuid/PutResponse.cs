namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
    /// <summary>
    /// Response of HTTP-operation put
    /// </summary>
    public partial class PutResponse: Melvimex.Communication.Api.Base.Response
    {
        // The typed Content (parsed for 200) and ContentOK are in PutResponse.TypedContent.cs.
    }
}
