/*
 * Takes an action to invoke; when it runs is the implementation's choice.
 */
namespace Melvimex.Common.Throttler.Contracts
{
    #region References
    using System;
    #endregion

    public interface IActionThrottler
    {
        void Invoke(Action action);
    }
}
