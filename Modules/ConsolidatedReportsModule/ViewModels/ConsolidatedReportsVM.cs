using Microsoft.Practices.Prism.ViewModel;

namespace TValueApp.ConsolidatedReportsModule.ViewModels
{
    /// <summary>
    /// Registered by the bootstrapper; no view or caller uses it yet.
    /// </summary>
    public class ConsolidatedReportsVM : NotificationObject, IConsolidatedReportsVM
    {
    }
}
