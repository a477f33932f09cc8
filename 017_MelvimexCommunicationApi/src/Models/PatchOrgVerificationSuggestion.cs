namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A verification suggestion to change.
    /// </summary>
    public class PatchOrgVerificationSuggestion
    {
    }
}
