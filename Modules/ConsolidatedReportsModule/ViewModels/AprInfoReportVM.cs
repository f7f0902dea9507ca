using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;

namespace TValueApp.ConsolidatedReportsModule.ViewModels
{
    /// <summary>
    /// Backs the APR report: the truth-in-lending figures of the parent document's schedule. The
    /// APR is the rate per unit period at which the payments' present value equals the amount
    /// financed (the actuarial method of Regulation Z, appendix J), times the unit periods in a year.
    /// </summary>
    public class AprInfoReportVM : NotificationObject, IAprInfoReportVM
    {
        #region Members

        private readonly SingletonTValueEngineService tvalueEngineService;
        private readonly EventAggregator eventAggregator;

        #endregion

        #region Constructor

        public AprInfoReportVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator)
        {
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;

            this.eventAggregator.GetEvent<WindowDocumentResetEvent>().Subscribe(this.ResetParentDocument);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Called when the view is shown: the schedule is built again if the lines changed since it
        /// was last built, and every figure is read again.
        /// </summary>
        public void Refresh()
        {
            if (this.ParentDocument.CashFlowMatrix.IsDirty)
            {
                this.ParentDocument.AmortizationSchedule.GenerateSchedule();
            }

            this.RaisePropertyChanged(string.Empty);
        }

        private void ResetParentDocument(string caller)
        {
            this.RaisePropertyChanged(string.Empty);
        }

        /// <summary>The schedule rows whose event has this direction.</summary>
        private IEnumerable<AmortizationScheduleRow> RowsOf(CustomEventBaseType baseType)
        {
            var events = this.ParentDocument.CashFlowSettings.CustomEvents;
            return this.ParentDocument.AmortizationSchedule.Rows
                .Where(row => events.GetEventByName(row.EventName) != null
                           && events.GetEventByName(row.EventName).BaseType == baseType);
        }

        /// <summary>The event period of the payments, which is the APR's unit period.</summary>
        private TVEventPeriod UnitPeriod
        {
            get
            {
                var payment = this.ParentDocument.CashFlowMatrix.CashFlowLines
                    .FirstOrDefault(line => line.CustomEvent != null && line.CustomEvent.BaseType == CustomEventBaseType.Negative);
                return payment == null ? TVEventPeriod.Monthly : payment.Period;
            }
        }

        private static int MonthsIn(TVEventPeriod period)
        {
            switch (period)
            {
                case TVEventPeriod.Monthly: return 1;
                case TVEventPeriod.Quarterly: return 3;
                case TVEventPeriod.SemiAnnual: return 6;
                case TVEventPeriod.Annual: return 12;
                default: return 0;
            }
        }

        private static int PeriodsPerYear(TVEventPeriod period)
        {
            switch (period)
            {
                case TVEventPeriod.Weekly: return 52;
                case TVEventPeriod.BiWeekly: return 26;
                default: return 12 / MonthsIn(period);
            }
        }

        /// <summary>
        /// The whole unit periods from start to date, counted back from date, and the odd days left
        /// as a fraction of a unit period (a month counts 30 days), as appendix J counts them.
        /// </summary>
        private static void UnitPeriodsBetween(DateTime start, DateTime date, TVEventPeriod period, out int whole, out double fraction)
        {
            int months = MonthsIn(period);
            if (months == 0)
            {
                int days = (date - start).Days;
                int unitDays = period == TVEventPeriod.Weekly ? 7 : 14;
                whole = days / unitDays;
                fraction = (double)(days % unitDays) / unitDays;
                return;
            }

            whole = 0;
            while (date.AddMonths(-months * (whole + 1)) >= start)
            {
                whole++;
            }

            fraction = (date.AddMonths(-months * whole) - start).Days / (30.0 * months);
        }

        /// <summary>The value at the first advance of these flows at a rate per unit period.</summary>
        private static double PresentValue(IEnumerable<Flow> flows, double rate)
        {
            return flows.Sum(flow => flow.Amount / ((1 + flow.Fraction * rate) * Math.Pow(1 + rate, flow.Whole)));
        }

        /// <summary>An amount and its distance from the first advance in unit periods.</summary>
        private struct Flow
        {
            public int Whole;
            public double Fraction;
            public double Amount;
        }

        #endregion Methods

        #region Public Properties for Binding

        public TValueDocument ParentDocument
        {
            get { return this.tvalueEngineService.MyParentDocument; }
        }

        /// <summary>
        /// The interest paid in advance on points-and-fees loans, which the schedule shows as
        /// "Prepaid Interest" rows.
        /// </summary>
        private double PrepaidFinanceCharge
        {
            get
            {
                return this.ParentDocument.AmortizationSchedule.Rows
                    .Where(row => row.EventName == "Prepaid Interest")
                    .Sum(row => row.Amount);
            }
        }

        /// <summary>The advances less the prepaid finance charges.</summary>
        public double AmountFinanced
        {
            get { return this.RowsOf(CustomEventBaseType.Positive).Sum(row => row.Amount) - this.PrepaidFinanceCharge; }
        }

        /// <summary>The sum of the payments.</summary>
        public double TotalOfPayments
        {
            get { return this.RowsOf(CustomEventBaseType.Negative).Sum(row => row.Amount); }
        }

        public double FinanceCharge
        {
            get { return this.TotalOfPayments - this.AmountFinanced; }
        }

        /// <summary>The annual percentage rate in percent; 0 without an advance and a payment.</summary>
        public double AnnualPercentageRate
        {
            get
            {
                var advances = this.RowsOf(CustomEventBaseType.Positive).ToList();
                var payments = this.RowsOf(CustomEventBaseType.Negative).ToList();
                if (advances.Count == 0 || payments.Count == 0)
                {
                    return 0.0;
                }

                var period = this.UnitPeriod;
                var start = advances.Min(row => row.Date);
                Func<DateTime, double, Flow> flow = (date, amount) =>
                {
                    var result = new Flow { Amount = amount };
                    UnitPeriodsBetween(start, date, period, out result.Whole, out result.Fraction);
                    return result;
                };

                // The prepaid finance charges come off the first advance.
                var advanceFlows = advances.Select(row => flow(row.Date, row.Amount)).ToList();
                advanceFlows.Add(flow(start, -this.PrepaidFinanceCharge));
                var paymentFlows = payments.Select(row => flow(row.Date, row.Amount)).ToList();

                // Payments fall later than advances, so their value falls faster as the rate rises:
                // halve the interval until the two values meet.
                double low = -0.99, high = 1.0;
                for (int i = 0; i < 200; i++)
                {
                    double rate = (low + high) / 2;
                    if (PresentValue(paymentFlows, rate) > PresentValue(advanceFlows, rate))
                    {
                        low = rate;
                    }
                    else
                    {
                        high = rate;
                    }
                }

                return (low + high) / 2 * PeriodsPerYear(period) * 100;
            }
        }

        #endregion
    }
}
