using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using TValueApp.CashFlowMatrixModule.ViewModels;

namespace TValueApp.CashFlowMatrixModule
{
    /// <summary>
    /// The cash-flow matrix module. The bootstrapper registers its view model and view, and the
    /// shell navigates to the view.
    /// </summary>
    public class MainCashFlowMatrixModule : IModule
    {
        private readonly IUnityContainer container;

        public MainCashFlowMatrixModule(IUnityContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Makes the view model now, so that its handlers of the shell's compute, rounding and
        /// undo/redo events are subscribed before the shell first publishes them.
        /// </summary>
        public void Initialize()
        {
            this.container.Resolve<ICashFlowMatrixVM>();
        }
    }
}
