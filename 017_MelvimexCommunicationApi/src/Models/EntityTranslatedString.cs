namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A text with its translations.
    /// </summary>
    public class EntityTranslatedString
    {
    }
}
