namespace TValueApp.ConsolidatedReportsModule.ViewModels
{
    /// <summary>
    /// The key under which the bootstrapper registers the consolidated reports view model.
    /// </summary>
    public interface IConsolidatedReportsVM
    {
    }
}
