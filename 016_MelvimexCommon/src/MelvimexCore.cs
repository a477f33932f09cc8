/*
 * Resolves shared services through one process-wide MelvimexCore. Get<T> asks the static service
 * provider once one has been set, and otherwise looks in a dictionary keyed by type that Set,
 * Remove, Reset and DisposeAll maintain. Every dictionary access is guarded by a lock on that
 * dictionary, and the single instance is created on first use through a thread-safe Lazy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

#nullable enable

namespace Melvimex.Common
{
    /// <summary>
    /// Singleton access to services.
    /// </summary>
    [Obsolete("Use the IServiceProvider (IApplicationHost) instead.", false)]
    public sealed class MelvimexCore
    {
        /// <summary>
        /// Static and shared by every caller; once it is non-null, GetObject never reads the type
        /// container again, so objects registered with Set stay unseen by Get.
        /// </summary>
        private static IServiceProvider? _serviceProvider = null;

        private MelvimexCore()
        {
        }

        public static MelvimexCore Instance => _instance.Value;

        /// <summary>
        /// Holds at most one object per key type, and also serves as the lock object for every
        /// method that reads or changes it.
        /// </summary>
        private readonly Dictionary<Type, object> _typeContainer =
            new Dictionary<Type, object>();

        public static T Get<T>() where T : class =>
            Instance.GetObject<T>();

        private T GetObject<T>() where T : class
        {
            if (_serviceProvider != null)
            {
                return _serviceProvider.GetService<T>();
            }
            else
            {
                // A missing key yields null here, so Get returns null rather than throwing when
                // nothing was registered for T.
                return (T)GetObjectFromTypeContainer(typeof(T));
            }
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public static void SetServiveProvider(IServiceProvider serviceProvider)
        {
            Instance.SetServiceProvider(serviceProvider);
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        private void SetServiceProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public static object? GetFromTypeContainer(Type serviceType) =>
            Instance.GetObjectFromTypeContainer(serviceType);

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        private object? GetObjectFromTypeContainer(Type serviceType)
        {
            lock (_typeContainer)
            {
                return _typeContainer.ContainsKey(serviceType) ? _typeContainer[serviceType] : null;
            }
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public void Reset()
        {
            lock (_typeContainer)
            {
                _typeContainer.Clear();
            }
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public static void Set<T>(T obj) =>
            Instance.SetObject<T>(obj);

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        private void SetObject<T>(T obj)
        {
            // A null argument is ignored and leaves any earlier entry in place; a repeat call for
            // the same T replaces the entry.
            if (obj != null)
            {
                lock (_typeContainer)
                {
                    // The key is the type argument, not obj.GetType(): after Set<IFoo>(foo),
                    // Get<IFoo> finds it, but Get of foo's concrete class does not.
                    _typeContainer[typeof(T)] = obj;
                }
            }
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public static void Remove<T>() =>
            Instance.RemoveObject<T>();

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        private void RemoveObject<T>()
        {
            lock (_typeContainer)
            {
                _typeContainer.Remove(typeof(T));
            }
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public void DisposeAll()
        {
            IEnumerable<IDisposable> list = new List<IDisposable>();
            // Disposables are snapshotted under the lock, and Map is called only after the lock is
            // released; Reset then empties the container, so disposed objects are not handed out
            // afterwards.
            lock (_typeContainer)
            {
                list = _typeContainer.Values.OfType<IDisposable>().ToList();
            }

            list.Map(d => { d.Dispose(); });

            Reset();
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
        public static void DisposeInstances() =>
            Instance.DisposeAll();

        /// <summary>
        /// The thread-safe Lazy ensures only one MelvimexCore is created, even under concurrent
        /// first access.
        /// </summary>
        private static readonly Lazy<MelvimexCore> _instance = new Lazy<MelvimexCore>(() => new MelvimexCore(), true);
    }
}
