using Microsoft.Practices.Prism.Modularity;

namespace TValueApp.ConsolidatedReportsModule
{
    /// <summary>
    /// The reports module (the APR report). The bootstrapper registers its view models and view,
    /// the shell navigates to the view and the ribbon binds the view model, so nothing is left to
    /// join.
    /// </summary>
    public class MainConsolidatedReportsModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
