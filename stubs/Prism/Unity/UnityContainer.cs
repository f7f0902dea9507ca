// Stands in for Unity 2 (not served here): the members the program calls, handed on to Unity 5.
using System;
using UnityFive = Unity;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// The container of one bootstrapper; it also resolves itself.
    /// </summary>
    public interface IUnityContainer
    {
        /// <summary>
        /// Returns the registered object, or builds the class through its constructor.
        /// </summary>
        T Resolve<T>();

        /// <summary>
        /// Maps TFrom to TTo. With a ContainerControlledLifetimeManager, as in Unity 2, the class TTo
        /// itself becomes the singleton, so Resolve&lt;TTo&gt;() and Resolve&lt;TFrom&gt;() give one
        /// instance.
        /// </summary>
        IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager) where TTo : TFrom;

        /// <summary>
        /// Maps TFrom under a name to TTo, built anew on each resolve.
        /// </summary>
        IUnityContainer RegisterType<TFrom, TTo>(string name) where TTo : TFrom;

        /// <summary>
        /// Registers an object that the container hands out from now on.
        /// </summary>
        IUnityContainer RegisterInstance<TInterface>(TInterface instance, LifetimeManager lifetimeManager);
    }

    public abstract class LifetimeManager
    {
    }

    /// <summary>
    /// One instance per container.
    /// </summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
    }

    /// <summary>
    /// Hands every call on to a Unity 5 container.
    /// </summary>
    internal class UnityContainer : IUnityContainer
    {
        private readonly UnityFive.IUnityContainer container = new UnityFive.UnityContainer();

        internal UnityContainer()
        {
            UnityFive.UnityContainerExtensions.RegisterInstance<IUnityContainer>(container, this);
        }

        public T Resolve<T>()
        {
            return (T)container.Resolve(typeof(T), null);
        }

        /// <summary>
        /// Resolves a type, under a name or (null) without one.
        /// </summary>
        internal object Resolve(Type type, string name)
        {
            return container.Resolve(type, name);
        }

        public IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager) where TTo : TFrom
        {
            if (lifetimeManager is ContainerControlledLifetimeManager)
            {
                // Unity 5 would keep the singleton under TFrom only; Unity 2 keeps it on TTo, and the
                // program resolves both (the shell, ribbon and file menu share the ShellVM behind
                // IShellVM).
                container.RegisterType(typeof(TTo), typeof(TTo), null, new UnityFive.Lifetime.ContainerControlledLifetimeManager());
                if (typeof(TFrom) != typeof(TTo))
                {
                    container.RegisterFactory(typeof(TFrom), null, (c, t, n) => c.Resolve(typeof(TTo), null), null);
                }
            }
            else
            {
                container.RegisterType(typeof(TFrom), typeof(TTo), null, null);
            }
            return this;
        }

        public IUnityContainer RegisterType<TFrom, TTo>(string name) where TTo : TFrom
        {
            container.RegisterType(typeof(TFrom), typeof(TTo), name, null);
            return this;
        }

        public IUnityContainer RegisterInstance<TInterface>(TInterface instance, LifetimeManager lifetimeManager)
        {
            // Unity 5 keeps a registered instance for the container's life, which is what the one
            // lifetime manager the program passes asks for.
            container.RegisterInstance(typeof(TInterface), null, instance, null);
            return this;
        }
    }
}
