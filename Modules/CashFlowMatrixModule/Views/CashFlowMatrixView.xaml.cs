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
        /// A ribbon button takes no keyboard focus when clicked, so the ribbon, Ctrl+3, Print and
        /// Save first call ShellVM.CommitFocusedElement, which clears keyboard focus and gives it
        /// back. The grid's edit and the lost-focus binding of the box that had focus are written
        /// to the document here; the setters skip unchanged values, so an edit stays one undo step.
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
