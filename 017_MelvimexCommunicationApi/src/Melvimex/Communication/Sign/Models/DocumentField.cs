namespace Melvimex.Communication.Sign.Models
{
    /// <summary>
    /// A field of a document that is filled in when signing.
    /// </summary>
    public class DocumentField
    {
    }
}
