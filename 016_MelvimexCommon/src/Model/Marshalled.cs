namespace Melvimex.Common.Model
{
    #region References
    using System;
    #endregion

    /// <summary>
    /// Base of the marshalling wrappers: each one joins the given cleanup context, which disposes it.
    /// </summary>
    internal abstract class Marshalled : IDisposable
    {
        protected Marshalled(CompositeDisposable disposer)
        {
            disposer?.Add(this);
        }

        public abstract void Dispose();
    }
}
