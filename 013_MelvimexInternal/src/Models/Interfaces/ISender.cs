namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// The dialog that accompanies a send: the running sender registers itself on it, so that the dialog can cancel it.
    /// </summary>
    public interface ISender
    {
        void SetSender(object sender);
    }
}
