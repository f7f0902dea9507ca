using System.Windows.Controls;
using TValueApp.CashFlowMatrixModule.ViewModels;

namespace TValueApp.CashFlowMatrixModule.Views
{
    /// <summary>
    /// The document's label, rate and compounding over an editable grid of its cash-flow lines.
    /// </summary>
    public partial class CashFlowMatrixView : UserControl
    {
        public CashFlowMatrixView(CashFlowMatrixVM viewmodel)
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;
        }
    }
}
