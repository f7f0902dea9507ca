/*
 * Backs the print preview page. It exposes Prism commands for paging, copy count, page setup,
 * printer properties, printing and closing, and it builds the amortization report when asked. Each
 * proxy reads the current document from the engine service on every access, so the commands act on
 * whatever document the service holds at that moment. A RefreshPrintPreviewRequestEvent runs
 * GenerateReport, which recalculates a dirty cash flow matrix and then either generates the
 * schedule or marks the report empty. Changes to the print settings are turned into
 * CanExecuteChanged calls, so the paging and copy buttons follow the settings' own Can* flags.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using TValueApp.AmortizationScheduleModule.ViewModels;
using TValueApp.CashFlowMatrixModule.ViewModels;
using TValueApp.ConsolidatedReportsModule.ViewModels;
using TValueApp.Infrastructure;
using System.Windows.Forms;
using TValueApp.Infrastructure.Controls;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel;
using TValueApp.Infrastructure.Events;
using TValueApp.Desktop.ViewModels.Ribbon;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
	public class PrintPreviewVM : NotificationObject, IPrintPreviewVM
	{
		/// <summary>
		/// Cast to the concrete service in the constructor; its MyParentDocument supplies the
		/// document that every proxy below reads.
		/// </summary>
		private readonly SingletonTValueEngineService tvalueEngineService;

	    /// <summary>
	    /// Starts true, so the preview counts as empty until GenerateReport finds cash flow lines.
	    /// </summary>
	    private bool isReportEmpty = true;

		private readonly EventAggregator eventAggregator;

		private AmortizationScheduleVM amortizationScheduleViewModel;

		#region ViewModel Commands

		public ICommand ClosePreviewCommand { get; private set; }
		public ICommand DecrementCopiesCommand { get; private set; }
		public ICommand IncrementCopiesCommand { get; private set; }
		public ICommand NextPageCommand { get; private set; }
		public ICommand PageSetupCommand { get; private set; }
		public ICommand PreviousPageCommand { get; private set; }
		public ICommand PrinterPropertiesCommand { get; private set; }
		public ICommand ReportPrintCommand { get; private set; }
		public ICommand CheckForInstalledPrintersCommand { get; private set; }

		#endregion

		#region DelegateCommand implementations
		public DelegateCommand<object> ClosePreviewDelegateCommand { get; private set; }
		public DelegateCommand<object> DecrementCopiesDelegateCommand { get; private set; }
		public DelegateCommand<object> IncrementCopiesDelegateCommand { get; private set; }
		public DelegateCommand<object> NextPageDelegateCommand { get; private set; }
		public DelegateCommand<object> PageSetupDelegateCommand { get; private set; }
		public DelegateCommand<object> PreviousPageDelegateCommand { get; private set; }
		public DelegateCommand<object> PrinterPropertiesDelegateCommand { get; private set; }
		public DelegateCommand<object> ReportPrintDelegateCommand { get; private set; }
		public DelegateCommand<object> CheckForInstalledPrintersDelegateCommand { get; private set; }
		#endregion

		/// <summary>
		/// The casts throw InvalidCastException if the container supplies other implementations of
		/// these interfaces. Each DelegateCommand is kept twice: as ICommand for binding, and as
		/// DelegateCommand so RaiseCanExecuteChanged can be called on it. The PropertyChanged hook
		/// attaches to the PrintSettings of the document that is current at construction;
		/// ResetParentDocument attaches it again after a document reset.
		/// </summary>
		public PrintPreviewVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator, IAmortizationScheduleVM amortizationScheduleViewModel)
		{
			this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
			this.eventAggregator = (EventAggregator)eventAggregator;
			this.amortizationScheduleViewModel = (AmortizationScheduleVM)amortizationScheduleViewModel;

			this.ClosePreviewDelegateCommand = new DelegateCommand<object>(ClosePreview, CanGeneric);
			this.ClosePreviewCommand = this.ClosePreviewDelegateCommand;

			this.DecrementCopiesDelegateCommand = new DelegateCommand<object>(DecrementCopies, CanDecrementCopies);
			this.DecrementCopiesCommand = this.DecrementCopiesDelegateCommand;

			this.IncrementCopiesDelegateCommand = new DelegateCommand<object>(IncrementCopies, CanIncrementCopies);
			this.IncrementCopiesCommand = this.IncrementCopiesDelegateCommand;

			this.NextPageDelegateCommand = new DelegateCommand<object>(NextPage, CanNextPage);
			this.NextPageCommand = this.NextPageDelegateCommand;

			this.PageSetupDelegateCommand = new DelegateCommand<object>(PageSetup, CanGeneric);
			this.PageSetupCommand = this.PageSetupDelegateCommand;

			this.PreviousPageDelegateCommand = new DelegateCommand<object>(PreviousPage, CanPreviousPage);
			this.PreviousPageCommand = this.PreviousPageDelegateCommand;

			this.PrinterPropertiesDelegateCommand = new DelegateCommand<object>(PrinterProperties, CanGeneric);
			this.PrinterPropertiesCommand = this.PrinterPropertiesDelegateCommand;

			this.ReportPrintDelegateCommand = new DelegateCommand<object>(ReportPrint, CanReportPrint);
			this.ReportPrintCommand = this.ReportPrintDelegateCommand;

			this.CheckForInstalledPrintersDelegateCommand = new DelegateCommand<object>(CheckForInstalledPrinters, CanGeneric);
			this.CheckForInstalledPrintersCommand = this.CheckForInstalledPrintersDelegateCommand;

			// Events subscriptions
			this.eventAggregator.GetEvent<RefreshPrintPreviewRequestEvent>().Subscribe(GenerateReport);
			this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(ResetParentDocument);

			this.ParentDocument.PrintSettings.PropertyChanged += PrintSettings_PropertyChanged;
		}

        /// <summary>
        /// Only the four Can* property names are acted on. Each makes the matching command re-query
        /// its CanExecute, which reads the same flag back from PrintSettings. For example, when
        /// PrintSettings reports a CanNextPage change, the Next Page command re-reads it and
        /// enables or disables. Any other property name is ignored.
        /// </summary>
        private void PrintSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CanNextPage":
                    this.NextPageDelegateCommand.RaiseCanExecuteChanged();
                    break;

                case "CanPreviousPage":
                    this.PreviousPageDelegateCommand.RaiseCanExecuteChanged();
                    break;

                case "CanIncrementCopies":
                    this.IncrementCopiesDelegateCommand.RaiseCanExecuteChanged();
                    break;

                case "CanDecrementCopies":
                    this.DecrementCopiesDelegateCommand.RaiseCanExecuteChanged();
                    break;

                default:
                    break;
            }
        }

		private bool CanGeneric(object arg)
		{
			return true;
		}

		/// <summary>
		/// Printing stays disabled while the amortization report reports IsBusy.
		/// </summary>
		private bool CanReportPrint(object arg)
		{
			return (!this.AmortizationReport.IsBusy);
		}

		private void AttachReport(object arg)
		{
			this.AmortizationReport.AttachReport("Print Preview");
		}

		/// <summary>
		/// There is no bounds check here; the command is gated by CanDecrementCopies, which returns
		/// PrintSettings.CanDecrementCopies.
		/// </summary>
		private void DecrementCopies(object arg)
		{
			this.PrintSettings.Copies -= 1;
		}

		private bool CanDecrementCopies(object arg)
		{
			return this.PrintSettings.CanDecrementCopies;
		}

		/// <summary>
		/// Likewise gated by CanIncrementCopies rather than checked in the body.
		/// </summary>
		private void IncrementCopies(object arg)
		{
			this.PrintSettings.Copies += 1;
		}

		private bool CanIncrementCopies(object arg)
		{
			return this.PrintSettings.CanIncrementCopies;
		}

		private void NextPage(object arg)
		{
			this.PrintSettings.NextPage();
		}

		private bool CanNextPage(object arg)
		{
			return this.PrintSettings.CanNextPage;
		}

		private void PreviousPage(object arg)
		{
			this.PrintSettings.PreviousPage();
		}

		private bool CanPreviousPage(object arg)
		{
			return this.PrintSettings.CanPreviousPage;
		}

		/// <summary>
		/// The dialog edits the settings of the document's PrintDocument. Its result is not
		/// checked, so RefreshPropertiesProxy runs after OK and Cancel alike.
		/// </summary>
		private void PageSetup(object arg)
		{
			PageSetupDialog pageSetupDialog = new PageSetupDialog();
			pageSetupDialog.Document = ParentDocument.PrintSettings.PrintDocument;
			pageSetupDialog.ShowDialog();
			this.PrintSettings.RefreshPropertiesProxy();
		}

		/// <summary>
		/// The dialog is handed the PrintDocument's PrinterSettings instance, and the refresh
		/// follows whatever button closed it.
		/// </summary>
		private void PrinterProperties(object arg)
		{
			PrintDialog printDialog = new PrintDialog();
			printDialog.PrinterSettings = this.PrintSettings.PrintDocument.PrinterSettings;
			printDialog.ShowDialog();
			this.PrintSettings.RefreshPropertiesProxy();
		}

		/// <summary>
		/// Acts only when the installed printer list is empty. The user is asked, and on Yes the
		/// Windows printer install UI is started through rundll32 and printui.dll.
		/// </summary>
		private void CheckForInstalledPrinters(object arg)
		{
			// if there are no installed printers then display the printerror screen
			if (EllaLinSoftware.TValue6Engine.Settings.PrintSettings.InstalledPrinters.Count == 0)
			{
				System.Windows.MessageBoxResult result =
					TVSMessageBox.Show("Some features of this application such as print preview, print settings, " +
					"and report export require a printer.  You have no printers installed.  " +
					"Would you like to install a printer now?",
					"Printer Error",
					System.Windows.MessageBoxButton.YesNo,
					System.Windows.MessageBoxImage.Question);

				if (result == System.Windows.MessageBoxResult.Yes)
				{
					var process = new Process();

					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.UseShellExecute = true;
					process.EnableRaisingEvents = true;
					process.StartInfo.FileName = "rundll32.exe";
					process.StartInfo.Arguments = "printui.dll,PrintUIEntry /il";
					process.Start();
					// WaitForExit blocks the calling thread until that process ends, so the method
					// returns only after the install UI closes.
					process.WaitForExit();
					process.Close();
				}
			}
		}

		/// <summary>
		/// Prints the current report, then requests activation of the Home tab through the event
		/// aggregator.
		/// </summary>
		private void ReportPrint(object arg)
		{
			this.AmortizationReport.PrintReport();
			this.eventAggregator.GetEvent<ActivateTabRequestEvent>().Publish("Home");
		}

		/// <summary>
		/// Closing leaves the report as it is; it only requests the Home tab.
		/// </summary>
		private void ClosePreview(object arg)
		{
			this.eventAggregator.GetEvent<ActivateTabRequestEvent>().Publish("Home");
		}

		// used for generating print preview report from FileApplicationMenuVM
		private void GenerateReport(string caller)
		{
			// Queued with BeginInvoke at Normal priority, so the event handler returns at once and
			// the work runs later on the UI thread. The caller string is not used.
			System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
		                                      new Action(() =>
			{
				// Recalculation happens only for a dirty matrix. The rounding flag is read after
				// Calculate, so it reflects the recalculated matrix.
				if (this.ParentDocument.CashFlowMatrix.IsDirty==true)
				{
					// do we need to trigger the rounding window?
					using (var waitCursor = new WaitCursor())
					{
						this.ParentDocument.Calculate();
					}

					if (this.ParentDocument.CashFlowMatrix.IsRoundingMessageRequired)
					{
						this.eventAggregator.GetEvent<OpenRoundingRequestEvent>().Publish("PrintPreviewVM GenerateReport");
					}
				}

				using (var waitCursor = new WaitCursor())
				{
					Logging.Log(string.Format("PrintPreviewVM.cs, GenerateReport, CashFlowLines.Count={0}", ParentDocument.CashFlowMatrix.CashFlowLines.Count));

					// With 0 cash flow lines, IsReportEmpty becomes true and no schedule is
					// generated, so the previous schedule is left untouched. With 3 lines,
					// IsReportEmpty becomes false, and the render mode is set to PrintPreview
					// before GenerateSchedule runs.
					if (this.ParentDocument.CashFlowMatrix.CashFlowLines.Count > 0)
					{
						this.IsReportEmpty = false;
						this.AmortizationReport.ReportRenderAs = EllaLinSoftware.TValue6Engine.Enums.ReportRenderMode.PrintPreview;
						this.ParentDocument.AmortizationSchedule.GenerateSchedule();
					}
					else
					{
						this.IsReportEmpty = true;
					}
				}

				// Cleared on both paths, so the next preview request skips Calculate unless
				// something marks the matrix dirty again.
				this.ParentDocument.CashFlowMatrix.IsDirty = false;
			}));
		}

		/// <summary>
		/// An empty property name tells WPF bindings that every property changed, so all proxies
		/// are read again. The handler is then attached to the PrintSettings that ParentDocument
		/// returns now, which may belong to a different document than the one hooked in the
		/// constructor.
		/// </summary>
		private void ResetParentDocument(string caller)
		{
			RaisePropertyChanged("");
			this.ParentDocument.PrintSettings.PropertyChanged += PrintSettings_PropertyChanged;
		}

        // public ViewModel proxies
		public TValueDocument ParentDocument
		{
            // Not cached, so AmortizationReport and PrintSettings follow the service's current
            // document.
            get
            {
                return tvalueEngineService.MyParentDocument;
            }
		}

		public EllaLinSoftware.TValue6Engine.Reports.Amortization.AmortizationReport AmortizationReport
		{
			get
			{
				return this.ParentDocument.AmortizationReport;
			}
		}

		public EllaLinSoftware.TValue6Engine.Settings.PrintSettings PrintSettings
		{
			get
			{
				return this.ParentDocument.PrintSettings;
			}
		}

		public bool IsReportEmpty
		{
			get
			{
				return this.isReportEmpty;
			}
			// Raises the change notification even when the value is unchanged.
			set
			{
				this.isReportEmpty = value;
				this.RaisePropertyChanged("IsReportEmpty");
			}
		}
	}
}
