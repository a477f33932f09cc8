namespace Melvimex.Communication.Api.Resources.Specials.Organization.SpecialByUuid.Users.SpecialUserUuid
{
    /// <summary>
    /// Response of HTTP-operation get
    /// </summary>
    public partial class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        // The typed Content (parsed for 200) and ContentOK are in GetResponse.TypedContent.cs.
    }
}
