using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;

namespace TValueApp.CashFlowMatrixModule.ViewModels
{
    /// <summary>
    /// Backs the cash-flow grid and the Home and Configuration tabs of the ribbon: the lines of the
    /// parent document, the selected line and the commands that edit and calculate them.
    /// </summary>
    public class CashFlowMatrixVM : NotificationObject, ICashFlowMatrixVM
    {
        #region Members

        private readonly SingletonTValueEngineService tvalueEngineService;
        private readonly EventAggregator eventAggregator;
        private CashFlowLine selectedCashFlowLine;
        private bool isSpecialSeriesDetailMenuOpen;

        #endregion

        #region Commands

        public ICommand CalculateCommand { get; private set; }
        /// <summary>The Configuration tab's Calculate button; the same command as CalculateCommand.</summary>
        public ICommand Calculate2Command { get; private set; }
        public ICommand EventInsertCommand { get; private set; }
        public ICommand EventDeleteCommand { get; private set; }
        public ICommand EventSortCommand { get; private set; }
        public ICommand SetUnknownCommand { get; private set; }

        public DelegateCommand<object> CalculateDelegateCommand { get; private set; }
        public DelegateCommand<object> EventInsertDelegateCommand { get; private set; }
        public DelegateCommand<object> EventDeleteDelegateCommand { get; private set; }
        public DelegateCommand<object> EventSortDelegateCommand { get; private set; }
        public DelegateCommand<object> SetUnknownDelegateCommand { get; private set; }

        #endregion

        #region Constructor

        public CashFlowMatrixVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator)
        {
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;

            this.CalculateDelegateCommand = new DelegateCommand<object>(this.Calculate, this.CanGeneric);
            this.CalculateCommand = this.CalculateDelegateCommand;
            this.Calculate2Command = this.CalculateDelegateCommand;

            this.EventInsertDelegateCommand = new DelegateCommand<object>(this.EventInsert, this.CanGeneric);
            this.EventInsertCommand = this.EventInsertDelegateCommand;

            this.EventDeleteDelegateCommand = new DelegateCommand<object>(this.EventDelete, this.CanEditSelectedLine);
            this.EventDeleteCommand = this.EventDeleteDelegateCommand;

            this.EventSortDelegateCommand = new DelegateCommand<object>(this.EventSort, this.CanGeneric);
            this.EventSortCommand = this.EventSortDelegateCommand;

            this.SetUnknownDelegateCommand = new DelegateCommand<object>(this.SetUnknown, this.CanEditSelectedLine);
            this.SetUnknownCommand = this.SetUnknownDelegateCommand;

            this.eventAggregator.GetEvent<ComputeAndAmortizeRequestEvent>().Subscribe(this.ComputeAndAmortize);
            this.eventAggregator.GetEvent<OpenRoundingRequestEvent>().Subscribe(this.OpenRounding);
            this.eventAggregator.GetEvent<BeginEdit>().Subscribe(this.Refresh);
            this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(this.Refresh);
        }

        #endregion Constructor

        #region Command Handlers

        private bool CanGeneric(object arg)
        {
            return true;
        }

        /// <summary>
        /// Delete and Set Unknown act on the selected line, so they wait for one.
        /// </summary>
        private bool CanEditSelectedLine(object arg)
        {
            return this.SelectedCashFlowLine != null;
        }

        /// <summary>
        /// Calculates the document and asks for the rounding message when the last payment moved,
        /// as the shell's printing does.
        /// </summary>
        private void Calculate(object arg)
        {
            this.ParentDocument.Calculate();

            if (this.ParentDocument.CashFlowMatrix.IsRoundingMessageRequired)
            {
                this.eventAggregator.GetEvent<OpenRoundingRequestEvent>().Publish("CashFlowMatrixVM Calculate");
            }
        }

        /// <summary>
        /// Adds a line with the engine's defaults and moves it above the selected line; with no
        /// selection it stays at the end. The new line becomes the selection.
        /// </summary>
        private void EventInsert(object arg)
        {
            var lines = this.ParentDocument.CashFlowMatrix.CashFlowLines;
            var line = lines.Add();

            if (this.SelectedCashFlowLine != null)
            {
                lines.Move(lines.Count - 1, lines.IndexOf(this.SelectedCashFlowLine));
            }

            this.SelectedCashFlowLine = line;
        }

        private void EventDelete(object arg)
        {
            this.ParentDocument.CashFlowMatrix.CashFlowLines.Remove(this.SelectedCashFlowLine);
            this.SelectedCashFlowLine = null;
        }

        private void EventSort(object arg)
        {
            this.ParentDocument.CashFlowMatrix.CashFlowLines.SortAll();
        }

        private void SetUnknown(object arg)
        {
            this.SelectedCashFlowLine.Amount = Global.UNKNOWN;
        }

        #endregion Command Handlers

        #region Event Handlers

        /// <summary>
        /// The shell's Amortization tab asks for this: the document is calculated, then the report
        /// tab is opened.
        /// </summary>
        private void ComputeAndAmortize(string caller)
        {
            this.Calculate(caller);
            this.eventAggregator.GetEvent<ActivateTabRequestEvent>().Publish("Report");
        }

        /// <summary>
        /// Published after a calculation whose rounding changed the last payment.
        /// </summary>
        private void OpenRounding(string caller)
        {
            TVSMessageBox.Show("The last payment was adjusted for rounding.");
        }

        /// <summary>
        /// After an undo or redo, or when the window's document is replaced, the selected line may
        /// be gone, so the selection is cleared and every binding reads the document again.
        /// </summary>
        private void Refresh(string caller)
        {
            this.SelectedCashFlowLine = null;
            this.RaisePropertyChanged(string.Empty);
        }

        #endregion Event Handlers

        #region Public Properties for Binding

        public TValueDocument ParentDocument
        {
            get { return this.tvalueEngineService.MyParentDocument; }
        }

        /// <summary>The grid's selected line; null when none is selected.</summary>
        public CashFlowLine SelectedCashFlowLine
        {
            get { return this.selectedCashFlowLine; }
            set
            {
                this.selectedCashFlowLine = value;
                this.RaisePropertyChanged("SelectedCashFlowLine");
                this.EventDeleteDelegateCommand.RaiseCanExecuteChanged();
                this.SetUnknownDelegateCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Bound two-way to the ribbon's SpecialSeriesDetailMenu.IsDropDownOpen.</summary>
        public bool IsSpecialSeriesDetailMenuOpen
        {
            get { return this.isSpecialSeriesDetailMenuOpen; }
            set
            {
                this.isSpecialSeriesDetailMenuOpen = value;
                this.RaisePropertyChanged("IsSpecialSeriesDetailMenuOpen");
            }
        }

        #endregion
    }
}
