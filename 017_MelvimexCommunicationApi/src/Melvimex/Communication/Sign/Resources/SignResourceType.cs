namespace Melvimex.Communication.Sign.Resources;

using Api;
using Resources.Card;
using Resources.Document;
using Resources.SigningOrders.Orders;
using Resources.UserSignature;

/// <summary>
/// Entry point of the sign API: its resources send through the ApiClient's sign client.
/// </summary>
public class SignResourceType
{
    private readonly ApiClient _proxy;

    internal SignResourceType(ApiClient proxy)
    {
        _proxy = proxy;
    }

    public CardResourceType Card => new CardResourceType(_proxy);

    public DocumentResourceType Document => new DocumentResourceType(_proxy);

    public SigningOrdersResourceType SigningOrders => new SigningOrdersResourceType(_proxy);

    public UserSignatureResourceType UserSignature => new UserSignatureResourceType(_proxy);
}
