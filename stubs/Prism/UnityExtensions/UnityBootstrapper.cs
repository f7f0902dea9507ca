// Stands in for Prism 4's UnityBootstrapper (Prism 4 is not served here); only what the program calls.
using System;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    /// <summary>
    /// Starts one window: its own container, event aggregator, region manager and modules.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        private UnityContainer container;
        private RegionManager regionManager;

        protected IUnityContainer Container
        {
            get { return container; }
        }

        protected ModuleCatalog ModuleCatalog { get; private set; }

        protected DependencyObject Shell { get; private set; }

        /// <summary>
        /// Module catalog, container, shell (with its regions), then the modules.
        /// </summary>
        public void Run()
        {
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();

            container = new UnityContainer();
            regionManager = new RegionManager(container);
            ConfigureContainer();

            Shell = CreateShell();
            if (Shell != null)
            {
                regionManager.AttachTo(Shell);
                InitializeShell();
            }
            InitializeModules();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// Registers the event aggregator and the region manager, one of each per container.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IRegionManager>(regionManager, new ContainerControlledLifetimeManager());
        }

        protected virtual void InitializeShell()
        {
        }

        /// <summary>
        /// Builds each module through the container and initializes it, in catalog order.
        /// </summary>
        protected virtual void InitializeModules()
        {
            foreach (Type moduleType in ModuleCatalog.ModuleTypes)
            {
                ((IModule)container.Resolve(moduleType, null)).Initialize();
            }
        }
    }
}
