using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Admin
{
    /// <summary>
    /// Reply to a partial update of an address book by its admin.
    /// </summary>
    public class PatchResponse : Response
    {
    }
}
