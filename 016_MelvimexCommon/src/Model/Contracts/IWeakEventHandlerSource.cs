namespace Melvimex.Common.Model.Contracts
{
    #region References
    using System;
    #endregion

    /// <summary>
    /// A source whose event handlers can be held weakly.
    /// </summary>
    public interface IWeakEventHandlerSource<T> where T : EventArgs
    {
        void AddHandler(EventHandler<T> handler);

        void RemoveHandler(EventHandler<T> handler);
    }
}
