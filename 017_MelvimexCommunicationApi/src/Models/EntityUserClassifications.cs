namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The classifications a user chose for a draft.
    /// </summary>
    public class EntityUserClassifications
    {
    }
}
