namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail
{
    /// <summary>
    /// Body of a request that adds a domain e-mail configuration.
    /// </summary>
    public class PostRequestParameter
    {
        public bool Validate()
        {
            return true;
        }
    }
}
