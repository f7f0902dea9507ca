// Stands in for Prism 4's modularity types (Prism 4 is not served here); only what the program calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module: the bootstrapper builds it through the container and calls Initialize.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Names a module. Nothing reads it: AddModule loads every module at start, whatever OnDemand
    /// says (MainDesktopModule is marked OnDemand and must still load).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        public bool OnDemand { get; set; }
    }

    /// <summary>
    /// The modules to load, in the order they were added.
    /// </summary>
    public class ModuleCatalog
    {
        internal readonly List<Type> ModuleTypes = new List<Type>();

        public ModuleCatalog AddModule(Type moduleType)
        {
            ModuleTypes.Add(moduleType);
            return this;
        }
    }
}
