/*
 * Backs the application ribbon: it receives the view models for the file menu, cash flow matrix,
 * amortization schedule and APR report through its constructor. It exposes them as read-only
 * properties for binding, and adds a Help command that opens the compiled help file.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Input;
using TValueApp.AmortizationScheduleModule.ViewModels;
using TValueApp.CashFlowMatrixModule.ViewModels;
using TValueApp.ConsolidatedReportsModule.ViewModels;

namespace TValueApp.Desktop.ViewModels.Ribbon
{
    public class RibbonVM : NotificationObject
    {

        /// <summary>
        /// Backing fields are set only once, by the constructor through the private setters;
        /// nothing shown changes them later, so no change notification is raised.
        /// </summary>
        private FileApplicationMenuVM fileApplicationMenuVM;

        private CashFlowMatrixVM cashFlowMatrixVM;

        private AmortizationScheduleVM amortizationScheduleVM;

        private AprInfoReportVM aprInfoVM;

        public FileApplicationMenuVM FileApplicationMenuVM {
            get { return fileApplicationMenuVM; }
            private set { fileApplicationMenuVM = value; }
        }

        public CashFlowMatrixVM CashFlowMatrixVM {
            get { return cashFlowMatrixVM; }
            private set { cashFlowMatrixVM = value; }
        }

        /// <summary>Gets or sets the amortization schedule.</summary>
        /// <value>The amortization schedule.</value>
        public AmortizationScheduleVM AmortizationScheduleVM {
            get { return amortizationScheduleVM; }
            private set { amortizationScheduleVM = value; }
        }

        /// <summary>Gets or sets the apr information.</summary>
        /// <value>The apr information.</value>
        public AprInfoReportVM AprInfoVM {
            get { return aprInfoVM; }
            private set { aprInfoVM = value; }
        }

        public ICommand HelpCommand { get; private set; }

        public DelegateCommand<object> HelpDelegateCommand { get; private set; }

        public RibbonVM(FileApplicationMenuVM fileApplicationMenuVM,
            CashFlowMatrixVM cashFlowMatrixVM, AmortizationScheduleVM amortizationScheduleVM,
            AprInfoReportVM aprInfoVM) {
            this.FileApplicationMenuVM = fileApplicationMenuVM;
            this.CashFlowMatrixVM = cashFlowMatrixVM;
            this.AmortizationScheduleVM = amortizationScheduleVM;
            this.AprInfoVM = aprInfoVM;
            // CanGeneric always returns true, so Help is always enabled.
            this.HelpDelegateCommand = new DelegateCommand<object>(new System.Action<object>(this.HelpHandler), new System.Func<object, bool>(this.CanGeneric));

            // Both properties refer to one command object; the ICommand form is for binding, the
            // typed form for callers that need DelegateCommand members.
            this.HelpCommand = this.HelpDelegateCommand;
        }

        private bool CanGeneric(object arg)
        {
            return true;
        }

        /// <summary>Shows the help file.</summary>
        /// <param name="arg">The argument.</param>
        private void HelpHandler(object arg) {
            // Debug.WriteLine is compiled only in builds with DEBUG defined, so release builds
            // produce no output here.
            Debug.WriteLine("B-Help.ShowHelp(null, \"TValue.chm\")");
            // The help file lies beside the program, whatever the current directory is; with a
            // null parent the help window is not owned by the main window.
            Help.ShowHelp(null, System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TValue.chm"));
        }
    }
}
