namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Admin
{
    /// <summary>
    /// Body of a partial update of an address book by its admin.
    /// </summary>
    public class PatchRequestParameter
    {
        public bool Validate()
        {
            return true;
        }
    }
}
