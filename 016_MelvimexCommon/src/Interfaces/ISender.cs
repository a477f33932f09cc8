namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// The window that shows a message being sent: it is handed the sender and closed when sending ends.
    /// </summary>
    public interface ISender
    {
        void SetSender(object sender);

        void CloseWindow();
    }
}
