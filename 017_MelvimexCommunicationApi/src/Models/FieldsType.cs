namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The fields of a webhook reference.
    /// </summary>
    public class FieldsType
    {
    }
}
