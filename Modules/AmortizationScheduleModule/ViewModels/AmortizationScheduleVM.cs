using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;

namespace TValueApp.AmortizationScheduleModule.ViewModels
{
    /// <summary>
    /// Backs the schedule view and the ribbon's Amortization tab: the parent document's schedule
    /// rows within the report range that the ribbon's date pickers set.
    /// </summary>
    public class AmortizationScheduleVM : NotificationObject, IAmortizationScheduleVM
    {
        #region Members

        private readonly SingletonTValueEngineService tvalueEngineService;
        private readonly EventAggregator eventAggregator;
        private DateTime? reportStartDate;
        private DateTime? reportEndDate;

        #endregion

        #region Constructor

        public AmortizationScheduleVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator)
        {
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;

            this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(this.ResetParentDocument);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Called when the view is shown: the schedule is built again if the lines changed since it
        /// was last built.
        /// </summary>
        public void Refresh()
        {
            if (this.ParentDocument.CashFlowMatrix.IsDirty)
            {
                this.ParentDocument.AmortizationSchedule.GenerateSchedule();
            }

            this.RaisePropertyChanged("Rows");
        }

        private void ResetParentDocument(string caller)
        {
            this.RaisePropertyChanged(string.Empty);
        }

        #endregion Methods

        #region Public Properties for Binding

        public TValueDocument ParentDocument
        {
            get { return this.tvalueEngineService.MyParentDocument; }
        }

        /// <summary>The first date of the report range (AmortStartPicker); null for no limit.</summary>
        public DateTime? ReportStartDate
        {
            get { return this.reportStartDate; }
            set
            {
                this.reportStartDate = value;
                this.RaisePropertyChanged("ReportStartDate");
                this.RaisePropertyChanged("Rows");
            }
        }

        /// <summary>The last date of the report range (AmortEndPicker); null for no limit.</summary>
        public DateTime? ReportEndDate
        {
            get { return this.reportEndDate; }
            set
            {
                this.reportEndDate = value;
                this.RaisePropertyChanged("ReportEndDate");
                this.RaisePropertyChanged("Rows");
            }
        }

        /// <summary>The schedule rows dated within the report range, both ends included.</summary>
        public IList<AmortizationScheduleRow> Rows
        {
            get
            {
                return this.ParentDocument.AmortizationSchedule.Rows
                    .Where(row => (this.ReportStartDate == null || row.Date >= this.ReportStartDate)
                               && (this.ReportEndDate == null || row.Date <= this.ReportEndDate))
                    .ToList();
            }
        }

        #endregion
    }
}
