using Microsoft.Practices.Prism.Modularity;

namespace TValueApp.AmortizationScheduleModule
{
    /// <summary>
    /// The amortization schedule module. The bootstrapper registers its view model and view, the
    /// shell navigates to the view and the ribbon binds the view model, so nothing is left to join.
    /// </summary>
    public class MainAmortizationScheduleModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
