namespace Melvimex.Communication.Sign.Resources.Card;

using Api.Base;

/// <summary>
/// Response to a card request; its body is the card HTML, read from RawContent.
/// </summary>
public class PostResponse : Response
{
}
