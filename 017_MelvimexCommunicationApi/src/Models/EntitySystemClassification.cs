namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A classification the backend gave to a draft or its participants.
    /// </summary>
    public class EntitySystemClassification
    {
    }
}
