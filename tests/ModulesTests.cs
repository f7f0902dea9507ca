/*
 * Drives the cash-flow matrix, amortization schedule and APR report view models without any
 * window. Each test builds a document with NewDocument and Line, wraps it with Service, and hands
 * it to a view model together with this test's EventAggregator. The tests then run commands or
 * publish events and read the document back. Expected amounts are worked out from the rate each
 * document gets: with 0 a 1,200 loan repaid in 12 payments gives exactly 100 a payment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Microsoft.Practices.Prism.Events;
using TValueApp.AmortizationScheduleModule.ViewModels;
using TValueApp.CashFlowMatrixModule.ViewModels;
using TValueApp.ConsolidatedReportsModule.ViewModels;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Events;
using Xunit;

namespace TValue.Tests
{
    /// <summary>
    /// The modules' commands and event handlers that show no window. Expected figures come from the
    /// annuity formula and a schedule worked by hand with interest rounded to cents.
    /// </summary>
    [Collection("Workspace")]
    public class ModulesTests : WorkspaceTest
    {
        /// <summary>
        /// The 15th of the month keeps AddMonths from clamping to a month end, so every payment
        /// date in the schedule lands on the 15th.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 1, 15);
        /// <summary>
        /// xUnit creates a new class instance for each test, so subscriptions made in one test
        /// never reach another.
        /// </summary>
        private readonly EventAggregator eventAggregator = new EventAggregator();

        [Fact]
        public void CalculateSolvesTheUnknownPayment()
        {
            TValueDocument doc = NewDocument(0);
            Line(doc, PredefinedCustomEventNames.Loan, 1200, 1, Start);
            // Global.UNKNOWN marks the amount that Calculate has to solve for.
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 12, Start.AddMonths(1));
            CashFlowMatrixVM vm = new CashFlowMatrixVM(Service(doc), eventAggregator);

            vm.CalculateCommand.Execute(null);

            // At a zero rate the unknown payment is 1200 / 12 = 100, compared to two decimals.
            Assert.Equal(100, payment.Amount, 2);
            // 13 rows: one for the loan and one for each of the 12 payments.
            Assert.Equal(13, doc.AmortizationSchedule.Rows.Count);
        }

        [Fact]
        public void ComputeAndAmortizeCalculatesThenAsksForTheReportTab()
        {
            TValueDocument doc = NewDocument(0);
            Line(doc, PredefinedCustomEventNames.Loan, 1200, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 12, Start.AddMonths(1));
            // The instance is not kept in a variable; the test relies only on its reaction to the
            // published request.
            new CashFlowMatrixVM(Service(doc), eventAggregator);
            List<string> tabs = new List<string>();
            double paymentWhenTabAsked = 0;
            // The true argument keeps a strong reference to the lambda, so the subscription cannot
            // be garbage-collected before Publish.
            eventAggregator.GetEvent<ActivateTabRequestEvent>().Subscribe(tab =>
            {
                tabs.Add(tab);
                // Reading the amount inside the handler proves the payment was solved before the
                // tab request went out.
                paymentWhenTabAsked = payment.Amount;
            }, true);

            // The payload names the amortization tab, yet the only tab requested must be "Report".
            eventAggregator.GetEvent<ComputeAndAmortizeRequestEvent>().Publish("OpenAmortizationTab");

            Assert.Equal(new[] { "Report" }, tabs);
            Assert.Equal(100, paymentWhenTabAsked, 2);
        }

        [Fact]
        public void EventInsertAddsALineAboveTheSelectedOne()
        {
            TValueDocument doc = NewDocument(6);
            Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            Line(doc, PredefinedCustomEventNames.Payment, 100, 10, Start.AddMonths(1));
            CashFlowMatrixVM vm = new CashFlowMatrixVM(Service(doc), eventAggregator);
            // Selects the payment line, which sits at index 1.
            vm.SelectedCashFlowLine = doc.CashFlowMatrix.CashFlowLines[1];

            vm.EventInsertCommand.Execute(null);

            Assert.Equal(3, doc.CashFlowMatrix.CashFlowLines.Count);
            // The new line takes index 1, pushing the payment down to index 2, and becomes the
            // selection.
            Assert.Same(vm.SelectedCashFlowLine, doc.CashFlowMatrix.CashFlowLines[1]);
        }

        [Fact]
        public void EventDeleteRemovesTheSelectedLineAndThenWaitsForAnotherSelection()
        {
            TValueDocument doc = NewDocument(6);
            CashFlowLine loan = Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, 100, 10, Start.AddMonths(1));
            CashFlowMatrixVM vm = new CashFlowMatrixVM(Service(doc), eventAggregator);
            vm.SelectedCashFlowLine = loan;

            vm.EventDeleteCommand.Execute(null);

            Assert.Equal(new[] { payment }, doc.CashFlowMatrix.CashFlowLines);
            Assert.Null(vm.SelectedCashFlowLine);
            // With nothing selected, both commands that act on a selected line are disabled.
            Assert.False(vm.EventDeleteCommand.CanExecute(null));
            Assert.False(vm.SetUnknownCommand.CanExecute(null));
        }

        [Fact]
        public void EventSortPutsTheLinesInDateOrder()
        {
            TValueDocument doc = NewDocument(6);
            // Lines are added out of date order so the sort has something to change.
            CashFlowLine late = Line(doc, PredefinedCustomEventNames.Payment, 100, 1, Start.AddMonths(2));
            CashFlowLine loan = Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            CashFlowLine early = Line(doc, PredefinedCustomEventNames.Payment, 100, 1, Start.AddMonths(1));
            CashFlowMatrixVM vm = new CashFlowMatrixVM(Service(doc), eventAggregator);

            vm.EventSortCommand.Execute(null);

            Assert.Equal(new[] { loan, early, late }, doc.CashFlowMatrix.CashFlowLines);
        }

        [Fact]
        public void SetUnknownMakesTheSelectedAmountTheUnknown()
        {
            TValueDocument doc = NewDocument(6);
            Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, 100, 10, Start.AddMonths(1));
            CashFlowMatrixVM vm = new CashFlowMatrixVM(Service(doc), eventAggregator);
            vm.SelectedCashFlowLine = payment;

            vm.SetUnknownCommand.Execute(null);

            Assert.Equal(Global.UNKNOWN, payment.Amount);
        }

        [Theory]
        [InlineData("BeginEdit")]
        [InlineData("WindowDocumentResetEvent")]
        public void UndoRedoAndANewDocumentClearTheSelectionAndRefreshEveryBinding(string eventName)
        {
            TValueDocument doc = NewDocument(6);
            CashFlowLine loan = Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            CashFlowMatrixVM vm = new CashFlowMatrixVM(Service(doc), eventAggregator);
            vm.SelectedCashFlowLine = loan;
            List<string> changed = new List<string>();
            vm.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Undo is published on BeginEdit and a new file on WindowDocumentResetEvent; both must
            // reset the view model in the same way.
            if (eventName == "BeginEdit")
                eventAggregator.GetEvent<BeginEdit>().Publish("Undo");
            else
                eventAggregator.GetEvent<WindowDocumentResetEvent>().Publish("NewFileVM");

            Assert.Null(vm.SelectedCashFlowLine);
            // An empty property name in PropertyChanged tells WPF bindings that every property
            // changed.
            Assert.Contains(string.Empty, changed);
        }

        [Theory]
        [InlineData(null, null, 13, "2024-01-15", "2025-01-15")]
        [InlineData("2024-06-15", null, 8, "2024-06-15", "2025-01-15")]
        [InlineData(null, "2024-03-15", 3, "2024-01-15", "2024-03-15")]
        [InlineData("2024-03-01", "2024-05-20", 3, "2024-03-15", "2024-05-15")]
        public void ScheduleRowsAreLimitedToTheReportRange(string start, string end, int count, string first, string last)
        {
            TValueDocument doc = NewDocument(0);
            Line(doc, PredefinedCustomEventNames.Loan, 1200, 1, Start);
            Line(doc, PredefinedCustomEventNames.Payment, 100, 12, Start.AddMonths(1));
            AmortizationScheduleVM vm = new AmortizationScheduleVM(Service(doc), eventAggregator);
            vm.ReportStartDate = start == null ? (DateTime?)null : DateTime.Parse(start);
            vm.ReportEndDate = end == null ? (DateTime?)null : DateTime.Parse(end);

            vm.Refresh();

            Assert.Equal(count, vm.Rows.Count);
            Assert.Equal(DateTime.Parse(first), vm.Rows.First().Date);
            Assert.Equal(DateTime.Parse(last), vm.Rows.Last().Date);
        }

        /// <summary>
        /// 100,000 at 6 % monthly over 360 months: the payment 599.55 (annuity formula, rounded),
        /// the last payment 600.00 (interest rounded to cents each month), so the payments total
        /// 359 * 599.55 + 600.00 = 215,838.45. With 15 days' prepaid interest, 100,000 * 6 % * 15 / 365
        /// = 246.58, the amount financed drops and the APR is the monthly rate that discounts the
        /// payments to it, times 12.
        /// </summary>
        [Theory]
        [InlineData(0, 100000.00, 115838.45, 6.000)]
        [InlineData(15, 99753.42, 116085.03, 6.023)]
        public void AprFiguresOfAPlainLoan(int prepaidDays, double amountFinanced, double financeCharge, double apr)
        {
            TValueDocument doc = NewDocument(6);
            CashFlowLine loan = Line(doc, PredefinedCustomEventNames.Loan, 100000, 1, Start);
            if (prepaidDays > 0)
            {
                // Prepaid interest enters through the points-and-fees special series on the loan
                // line.
                loan.SpecialSeriesType = TVSpecialSeriesType.PointsAndFees;
                loan.PointsAndFeesSeriesInfo_PrepaidInterestDays = prepaidDays;
            }
            Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 360, Start.AddMonths(1));
            AprInfoReportVM vm = new AprInfoReportVM(Service(doc), eventAggregator);

            vm.Refresh();

            Assert.Equal(amountFinanced, vm.AmountFinanced, 2);
            // The payments are solved on the full 100,000 in both cases, so their total stays the
            // same whatever the prepaid interest.
            Assert.Equal(215838.45, vm.TotalOfPayments, 2);
            // Finance charge is total of payments minus amount financed: 215,838.45 - 100,000.00 =
            // 115,838.45, and 215,838.45 - 99,753.42 = 116,085.03.
            Assert.Equal(financeCharge, vm.FinanceCharge, 2);
            Assert.Equal(apr, vm.AnnualPercentageRate, 3);
        }
    }
}
