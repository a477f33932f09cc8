/*
 * Every overload chains its acquire functions so that each one receives the object returned by the
 * one before it, and the last acquired object is passed to use. The overloads differ only in the
 * number of acquire steps (one to three) and in whether use returns a result.
 */
using System;

namespace Melvimex.Office.Interop
{
    /// <summary>
    /// Runs acquire steps and one use step, releasing every acquired COM object afterwards.
    /// </summary>
    public interface IComObjectManager
    {
        IComObjectReleaser Releaser { get; }

        TResult Managed<T, TResult>(Func<T> acquire, Func<T, TResult> use);

        TResult Managed<T1, T2, TResult>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Func<T2, TResult> use);

        TResult Managed<T1, T2, T3, TResult>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Func<T2, T3> acquiret3, Func<T3, TResult> use);

        void Managed<T>(Func<T> acquire, Action<T> use);

        void Managed<T1, T2>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Action<T2> use);

        void Managed<T1, T2, T3>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Func<T2, T3> acquiret3, Action<T3> use);
    }
}
