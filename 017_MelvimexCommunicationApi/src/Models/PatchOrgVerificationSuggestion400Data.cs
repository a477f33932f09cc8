namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Why a verification suggestion could not be changed.
    /// </summary>
    public class PatchOrgVerificationSuggestion400Data
    {
    }
}
