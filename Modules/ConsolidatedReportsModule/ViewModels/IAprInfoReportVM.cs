namespace TValueApp.ConsolidatedReportsModule.ViewModels
{
    /// <summary>
    /// The key under which the bootstrapper registers the APR report view model.
    /// </summary>
    public interface IAprInfoReportVM
    {
    }
}
