/*
 * Runs caller code against COM objects and releases them afterward through the injected releaser.
 * Each Managed overload acquires one to three objects in a chain, and each acquire step receives
 * the object made by the step before it. The last object goes to the use delegate, and a finally
 * block then hands every object to the releaser in acquisition order. The TResult overloads and
 * the Action overloads differ only in whether the result of use is returned.
 */
using System;

namespace Melvimex.Office.Interop
{
    internal sealed class ComObjectManager : IComObjectManager
    {
        #region Properties

        /// <summary>
        /// Gets the COM object releaser.
        /// </summary>
        /// <value>
        /// The <see cref="IComObjectReleaser"/>.
        /// </value>
        public IComObjectReleaser Releaser { get; }

        #endregion

        #region Constructors

        public ComObjectManager(IComObjectReleaser comObjectReleaser)
        {
            // A null releaser is rejected at construction, so the private TryRelease can call it
            // without a null check.
            Releaser = comObjectReleaser ?? throw new ArgumentNullException(nameof(comObjectReleaser));
        }

        #endregion



        /// <summary>
        /// If acquire throws, t is still its default, so TryRelease receives null or a default
        /// value and use never runs. If use throws, t is still released before the exception
        /// leaves.
        /// </summary>
        public TResult Managed<T, TResult>(Func<T> acquire, Func<T, TResult> use)
        {
            T t = default(T);
            try
            {
                t = acquire();
                return use(t);
            }
            finally
            {
                TryRelease(t);
            }
        }

        /// <summary>
        /// Intermediate objects such as t1 are released too, not only the one handed to use. If
        /// acquiret2 throws, t1 is released and t2 is passed to the releaser as its default.
        /// </summary>
        public TResult Managed<T1, T2, TResult>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Func<T2, TResult> use)
        {
            T1 t1 = default(T1);
            T2 t2 = default(T2);

            try
            {
                t1 = acquiret1();
                t2 = acquiret2(t1);
                return use(t2);
            }
            finally
            {
                TryRelease(t1);
                TryRelease(t2);
            }
        }
        public TResult Managed<T1, T2, T3, TResult>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Func<T2, T3> acquiret3, Func<T3, TResult> use)
        {
            T1 t1 = default(T1);
            T2 t2 = default(T2);
            T3 t3 = default(T3);

            try
            {
                t1 = acquiret1();
                t2 = acquiret2(t1);
                t3 = acquiret3(t2);
                return use(t3);
            }
            finally
            {
                TryRelease(t1);
                TryRelease(t2);
                TryRelease(t3);
            }
        }

        public void Managed<T>(Func<T> acquire, Action<T> use)
        {
            T t = default(T);
            try
            {
                t = acquire();
                use(t);
            }
            finally
            {
                TryRelease(t);
            }
        }

        public void Managed<T1, T2>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Action<T2> use)
        {
            T1 t1 = default(T1);
            T2 t2 = default(T2);

            try
            {
                t1 = acquiret1();
                t2 = acquiret2(t1);
                use(t2);
            }
            finally
            {
                TryRelease(t1);
                TryRelease(t2);
            }
        }

        public void Managed<T1, T2, T3>(Func<T1> acquiret1, Func<T1, T2> acquiret2, Func<T2, T3> acquiret3, Action<T3> use)
        {
            T1 t1 = default(T1);
            T2 t2 = default(T2);
            T3 t3 = default(T3);

            try
            {
                t1 = acquiret1();
                t2 = acquiret2(t1);
                t3 = acquiret3(t2);
                use(t3);
            }
            finally
            {
                TryRelease(t1);
                TryRelease(t2);
                TryRelease(t3);
            }
        }

        #region Methods

        /// <summary>
        /// The releaser's bool result is discarded here.
        /// </summary>
        private void TryRelease(object obj)
        {
            Releaser.TryRelease(obj);
        }

        #endregion
    }
}
