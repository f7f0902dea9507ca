namespace TValueApp.AmortizationScheduleModule.ViewModels
{
    /// <summary>
    /// The key under which the bootstrapper registers the amortization schedule view model.
    /// </summary>
    public interface IAmortizationScheduleVM
    {
    }
}
