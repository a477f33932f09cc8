/*
 * Maps each produced type to the factory that builds it, and each type to one shared object
 * instance. Factories are registered first, then Initialize hands the registry to each one. Create
 * looks up a factory by the requested type and casts it to the matching factory interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Infrastructure
{
    internal class TypeRegistery
    {
        #region Fields

        private readonly Dictionary<Type, IFactoryBase> _factoryMap = new Dictionary<Type, IFactoryBase>();
        private readonly Dictionary<Type, object> _objectMap = new Dictionary<Type, object>();

        #endregion

        #region Methods

        public C Create<C>(SourceSettings source, SyncSettings settings)
        {
            // If the registered factory is not an ISourceFactory<C>, the "as" cast yields null and
            // the call throws NullReferenceException.
            return (_factoryMap.Get(typeof(C)) as ISourceFactory<C>).Create(source, settings);
        }

        public C Create<C>(SyncSettings settings = null)
        {
            return (_factoryMap.Get(typeof(C)) as IFactory<C>).Create(settings);
        }

        public C GetObject<C>() where C : class
        {
            return _objectMap.Get(typeof(C)) as C;
        }

        public bool Initialize()
        {
            // Distinct is needed because one factory registered for several types appears once per
            // type in Values. All stops at the first factory that returns false.
            return _factoryMap.Values.Distinct().All(f => f.Initialize(this));
        }

        public TypeRegistery RegisterFactory(IFactoryBase factory)
        {
            foreach (var type in factory.GetType().GetInterfaces())
            {
                if (type.IsGenericType &&
                    (type.GetGenericTypeDefinition() == typeof(IFactory<>) || type.GetGenericTypeDefinition() == typeof(ISourceFactory<>)))
                {
                    var factoryType = type.GenericTypeArguments[0];
                    // Dictionary.Add throws ArgumentException if another factory already claimed
                    // the same produced type.
                    _factoryMap.Add(factoryType, factory);
                }
            }

            return this;
        }

        public TypeRegistery RegisterObject<C>(C typedObject) where C : class
        {
            // Keyed by the static type argument C, not the runtime type. A logger must therefore
            // be registered as RegisterObject<ISyncLogger> for GetObject<ISyncLogger> to find it;
            // re-registering the same C overwrites the earlier object.
            _objectMap[typeof(C)] = typedObject;
            return this;
        }

        #endregion
    }
}
