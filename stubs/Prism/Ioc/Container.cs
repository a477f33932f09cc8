// Stand-in for Prism's Prism.Ioc (no registry serves it here), written from the Synctool app's callers: a small
// container that registers types, singletons, instances and navigation views, and resolves them by building the
// constructor with the most parameters from what it can resolve. ContainerLocator.Container is the app's container.
// It needs WPF only to build views.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        T Resolve<T>();

        bool IsRegistered(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry Register<T>();

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry RegisterInstance<T>(T instance);

        /// <summary>
        /// Makes TView the target of RequestNavigate(region, name); name defaults to the type's name.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : class;

        /// <summary>
        /// As RegisterForNavigation&lt;TView&gt;, and the view's DataContext becomes a TViewModel from the container.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : class;
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class ContainerLocator
    {
        public static IContainerProvider Container { get; private set; }

        public static void SetContainerExtension(IContainerExtension container)
        {
            Container = container;
        }
    }

    public class SimpleContainer : IContainerExtension
    {
        private sealed class Registration
        {
            public Func<SimpleContainer, object> Create;
            public bool Singleton;
            public object Instance;
        }

        private readonly Dictionary<Tuple<Type, string>, Registration> _registrations = new Dictionary<Tuple<Type, string>, Registration>();
        private readonly object _lock = new object();

        public SimpleContainer()
        {
            RegisterInstance<IContainerExtension>(this);
            RegisterInstance<IContainerProvider>(this);
            RegisterInstance<IContainerRegistry>(this);
        }

        private IContainerRegistry Add(Type type, string name, Registration registration)
        {
            lock (_lock)
                _registrations[Tuple.Create(type, name)] = registration;
            return this;
        }

        public IContainerRegistry Register(Type from, Type to) => Add(from, null, new Registration { Create = c => c.Construct(to) });

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom => Register(typeof(TFrom), typeof(TTo));

        public IContainerRegistry Register<T>() => Register(typeof(T), typeof(T));

        public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(from, null, new Registration { Create = c => c.Construct(to), Singleton = true });

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom => RegisterSingleton(typeof(TFrom), typeof(TTo));

        public IContainerRegistry RegisterSingleton<T>() => RegisterSingleton(typeof(T), typeof(T));

        public IContainerRegistry RegisterInstance<T>(T instance) => Add(typeof(T), null, new Registration { Instance = instance, Singleton = true });

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : class
            => Add(typeof(object), name ?? typeof(TView).Name, new Registration { Create = c => c.Construct(typeof(TView)) });

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : class
            => Add(typeof(object), name ?? typeof(TView).Name, new Registration
            {
                Create = c => SetDataContext(c.Construct(typeof(TView)), c.Resolve(typeof(TViewModel)))
            });

        // Kept apart so that the container runs without WPF (under Mono) until a view is built.
        private static object SetDataContext(object view, object viewModel)
        {
            ((FrameworkElement)view).DataContext = viewModel;
            return view;
        }

        public bool IsRegistered(Type type)
        {
            lock (_lock)
                return _registrations.ContainsKey(Tuple.Create(type, (string)null));
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type) => Resolve(type, null);

        /// <summary>
        /// An unregistered concrete class is built on each call; anything else unregistered throws.
        /// </summary>
        public object Resolve(Type type, string name)
        {
            Registration registration;
            lock (_lock)
                _registrations.TryGetValue(Tuple.Create(type, name), out registration);

            if (registration == null)
            {
                if (name != null || type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
                    throw new InvalidOperationException($"Nothing is registered for {type.FullName}{(name == null ? "" : $" named '{name}'")}.");
                return Construct(type);
            }

            if (!registration.Singleton)
                return registration.Create(this);

            lock (registration)
            {
                if (registration.Instance == null)
                    registration.Instance = registration.Create(this);
                return registration.Instance;
            }
        }

        private bool CanResolve(Type type)
        {
            return IsRegistered(type) || (!type.IsAbstract && !type.IsInterface && !type.IsPrimitive && type != typeof(string)
                && !type.IsValueType && type.GetConstructors().Length > 0);
        }

        private object Construct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToList();
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType)))
                ?? throw new InvalidOperationException($"No constructor of {type.FullName} can be built from the container.");

            var arguments = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !IsRegistered(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType))
                .ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
