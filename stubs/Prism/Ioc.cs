// A small stand-in for the Prism library (not served by any registry here), written from the project's callers.
using System;
using Prism.Mvvm;
using Unity;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry);
        void OnInitialized(Prism.Ioc.IContainerProvider containerProvider);
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterSingleton<T>();
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterInstance<T>(T instance);
        void RegisterInstance<T>(T instance, string name);
        void Register<TFrom, TTo>() where TTo : TFrom;
        void Register(Type from, Type to, string name);
    }

    public interface IContainerProvider
    {
        T Resolve<T>();
        object Resolve(Type type);
        object Resolve(Type type, string name);
    }

    /// <summary>Both faces over one Unity container; registers itself as IContainerProvider and IContainerRegistry.</summary>
    public class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container ?? throw new ArgumentNullException(nameof(container));
            Instance.RegisterInstance<IContainerProvider>(this);
            Instance.RegisterInstance<IContainerRegistry>(this);
        }

        public IUnityContainer Instance { get; }

        public void RegisterSingleton<T>() => Instance.RegisterSingleton<T>();
        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => Instance.RegisterSingleton<TFrom, TTo>();
        public void RegisterInstance<T>(T instance) => Instance.RegisterInstance(instance);
        public void RegisterInstance<T>(T instance, string name) => Instance.RegisterInstance(name, instance);
        public void Register<TFrom, TTo>() where TTo : TFrom => Instance.RegisterType<TFrom, TTo>();
        public void Register(Type from, Type to, string name) => Instance.RegisterType(from, to, name);

        public T Resolve<T>() => Instance.Resolve<T>();
        public object Resolve(Type type) => Instance.Resolve(type);
        public object Resolve(Type type, string name) => Instance.Resolve(type, name);
    }

    public static class ContainerLocator
    {
        /// <summary>
        /// A plain settable property here; in Prism, Container is read-only and is set through
        /// ContainerLocator.SetContainerExtension.
        /// </summary>
        public static IContainerProvider Container { get; set; }
    }

    public static class ContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            registry.RegisterForNavigation<TView>(name);
        }

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            => registry.RegisterForNavigation<TView, TViewModel>(name);
    }
}
