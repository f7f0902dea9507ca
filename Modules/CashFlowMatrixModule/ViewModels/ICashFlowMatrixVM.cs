namespace TValueApp.CashFlowMatrixModule.ViewModels
{
    /// <summary>
    /// The key under which the bootstrapper registers the cash-flow matrix view model.
    /// </summary>
    public interface ICashFlowMatrixVM
    {
    }
}
