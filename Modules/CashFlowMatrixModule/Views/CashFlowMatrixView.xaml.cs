using System.Windows.Controls;
using System.Windows.Input;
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

        /// <summary>
        /// The ribbon is its own focus scope, so clicking one of its commands takes keyboard focus
        /// without ending the grid's edit or the lost-focus binding of the box that had it. Both
        /// are written to the document here, before the command acts; the setters skip unchanged
        /// values, so an edit stays one undo step.
        /// </summary>
        private void CommitPendingEdit(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox box = e.OldFocus as TextBox;
            if (box != null && box.GetBindingExpression(TextBox.TextProperty) != null)
                box.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (!IsKeyboardFocusWithin)
                CashFlowGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
