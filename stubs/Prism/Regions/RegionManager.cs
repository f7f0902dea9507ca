// Stands in for Prism 4's regions (Prism 4 is not served here); only what the program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        /// <summary>
        /// Shows a view of this type (built by the container) in the named region, now if the region
        /// exists, or else as soon as it appears.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        /// <summary>
        /// Makes the named region show the view the URI names: the view of the region whose class has
        /// that name, or else a new one, the object registered in the container under that name.
        /// </summary>
        void RequestNavigate(string regionName, Uri source);
    }

    /// <summary>
    /// The regions of one window. A region is a ContentControl that carries RegionManager.RegionName;
    /// it keeps the views added to it and shows one of them, the active one, as its Content.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        /// <summary>
        /// Makes a ContentControl a region of the window's manager, under this name.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        // The manager of a window, set on its shell by the bootstrapper; a region's host finds it up
        // the tree.
        private static readonly DependencyProperty ManagerProperty =
            DependencyProperty.RegisterAttached("Manager", typeof(RegionManager), typeof(RegionManager));

        private readonly UnityContainer container;
        private readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();
        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        internal RegionManager(UnityContainer container)
        {
            this.container = container;
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            List<Type> viewTypes;
            if (!registeredViews.TryGetValue(regionName, out viewTypes))
            {
                viewTypes = new List<Type>();
                registeredViews.Add(regionName, viewTypes);
            }
            viewTypes.Add(viewType);

            Region region;
            if (regions.TryGetValue(regionName, out region))
            {
                AddView(region, container.Resolve(viewType, null));
            }
            return this;
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            Region region = regions[regionName];
            string viewName = source.OriginalString;
            object view = region.Views.FirstOrDefault(v => v.GetType().Name == viewName);
            if (view == null)
            {
                view = container.Resolve(typeof(object), viewName);
                AddView(region, view);
            }
            region.Activate(view);
        }

        /// <summary>
        /// Gives the shell this manager and makes regions of the hosts already in it, so that they
        /// exist before the modules are initialized.
        /// </summary>
        internal void AttachTo(DependencyObject shell)
        {
            shell.SetValue(ManagerProperty, this);
            AddRegionsIn(shell);
        }

        private void AddRegionsIn(DependencyObject element)
        {
            string regionName = GetRegionName(element);
            if (regionName != null)
            {
                AddRegion(regionName, (ContentControl)element);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject childElement = child as DependencyObject;
                if (childElement != null)
                {
                    AddRegionsIn(childElement);
                }
            }
        }

        private void AddRegion(string regionName, ContentControl host)
        {
            // A host that is loaded again (its view was shown again) keeps its region.
            if (regions.ContainsKey(regionName))
            {
                return;
            }
            Region region = new Region(host);
            regions.Add(regionName, region);

            List<Type> viewTypes;
            if (registeredViews.TryGetValue(regionName, out viewTypes))
            {
                foreach (Type viewType in viewTypes)
                {
                    AddView(region, container.Resolve(viewType, null));
                }
            }
        }

        /// <summary>
        /// Adds the view to the region and makes regions of the hosts inside it at once (the file
        /// menu's pages must exist as soon as the file menu has been navigated to, before it loads).
        /// </summary>
        private void AddView(Region region, object view)
        {
            region.Add(view);
            DependencyObject element = view as DependencyObject;
            if (element != null)
            {
                AddRegionsIn(element);
            }
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // A host that no region's view holds in its logical tree becomes a region when it is
            // loaded into a window.
            FrameworkElement host = element as FrameworkElement;
            if (host != null)
            {
                host.Loaded -= Host_Loaded;
                host.Loaded += Host_Loaded;
            }
        }

        private static void Host_Loaded(object sender, RoutedEventArgs e)
        {
            ContentControl host = (ContentControl)sender;
            RegionManager manager = FindManager(host);
            if (manager != null)
            {
                manager.AddRegion(GetRegionName(host), host);
            }
        }

        private static RegionManager FindManager(DependencyObject element)
        {
            while (element != null)
            {
                RegionManager manager = (RegionManager)element.GetValue(ManagerProperty);
                if (manager != null)
                {
                    return manager;
                }
                element = LogicalTreeHelper.GetParent(element) ??
                    (element is Visual ? VisualTreeHelper.GetParent(element) : null);
            }
            return null;
        }

        private class Region
        {
            private readonly ContentControl host;

            internal readonly List<object> Views = new List<object>();

            internal Region(ContentControl host)
            {
                this.host = host;
            }

            /// <summary>
            /// Adds a view; the first one is shown.
            /// </summary>
            internal void Add(object view)
            {
                Views.Add(view);
                if (host.Content == null)
                {
                    host.Content = view;
                }
            }

            internal void Activate(object view)
            {
                host.Content = view;
            }
        }
    }
}
