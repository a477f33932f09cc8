namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// Knows which object (message, conversation, window) is the active one in the session.
    /// </summary>
    public interface IActiveObject
    {
        bool IsActive(object obj);

        void SetActive(object obj);
    }
}
