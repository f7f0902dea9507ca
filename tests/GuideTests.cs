/*
 * Checks that each new-file guide fills a fresh document with the expected cash flow lines and
 * solved amounts. Every test builds a guide, gets a document from the base class's NewDocument,
 * calls FillDocument, and compares the lines with values worked out here. Those values come from
 * Payment, Balance, or a direct sum of discount factors. The base class gives each test its own
 * folder and a fresh workspace. The shared collection keeps these tests from running alongside the
 * other workspace tests.
 */
using System;
using System.IO;
using System.Linq;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides;
using Xunit;

namespace TValue.Tests
{
    /// <summary>
    /// The new-file guides fill a document and solve it. Expected payments come from the annuity
    /// formula, rounded to cents as a payment is; balances are carried at full precision.
    /// </summary>
    [Collection("Workspace")]
    public class GuideTests : WorkspaceTest
    {
        /// <summary>
        /// The 15th exists in every month, so Start.AddMonths(k) never shifts the day, and the
        /// expected dates and day counts stay exact.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 1, 15);

        /// <summary>Level payment that repays <paramref name="loan"/> over n periods at rate r per period.</summary>
        private static double Payment(double loan, double r, int n)
        {
            // The annuity formula rounded to cents, half away from zero; for example,
            // Payment(200000, 0.005, 360) gives 1199.10. The asserts allow 0.011, so a one-cent
            // difference in rounding still passes.
            return Math.Round(loan * r / (1 - Math.Pow(1 + r, -n)), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>Balance after n monthly payments of x on a balance b at rate r per month.</summary>
        private static double Balance(double b, double r, double x, int n)
        {
            // Carries the balance unrounded: b = 1000, r = 0.01, x = 100, n = 1 gives 910. With n
            // = 0 the balance comes back unchanged.
            for (int k = 0; k < n; k++)
                b = b * (1 + r) - x;
            return b;
        }

        [Fact]
        public void BasicMortgage_SolvesTheMonthlyPayment()
        {
            // The rate is in percent and the term in years: 6 becomes 0.06 / 12 a month, and 30
            // years become 360 monthly payments on the second line.
            var guide = new BasicMortgageGuide { LoanAmount = 200000, InterestRate = 6, LoanTerm = 30, StartDate = Start };
            TValueDocument doc = NewDocument();

            guide.FillDocument(doc);

            var lines = doc.CashFlowMatrix.CashFlowLines;
            Assert.Equal("New Fixed Rate Mortgage", doc.CashFlowMatrix.Label);
            Assert.Equal(2, lines.Count);
            Assert.Equal(360, lines[1].Number);
            Assert.Equal(Start.AddMonths(1), lines[1].Date);
            Assert.Equal(Payment(200000, 0.06 / 12, 360), lines[1].Amount, 0.011);
            // Filling the document leaves nothing to undo.
            Assert.False(doc.UndoRedoManager.IsUndoPossible);
        }

        [Fact]
        public void AutoLoan_SolvesTheMonthlyPayment()
        {
            var guide = new AutoLoanGuide { LoanAmount = 25000, InterestRate = 4.5, LoanTerm = 5, StartDate = Start };
            TValueDocument doc = NewDocument();
            // A default that dates the second event on the first does not reach the payments.
            doc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = true;

            guide.FillDocument(doc);

            var lines = doc.CashFlowMatrix.CashFlowLines;
            Assert.Equal("New Auto Loan", doc.CashFlowMatrix.Label);
            Assert.Equal(60, lines[1].Number);
            Assert.Equal(Start.AddMonths(1), lines[1].Date);
            Assert.Equal(Payment(25000, 0.045 / 12, 60), lines[1].Amount, 0.011);
        }

        [Fact]
        public void CanadianMortgage_SolvesThePaymentAtTheSemiannualEquivalentRate()
        {
            var guide = new CanadianMortgageGuide { LoanAmount = 300000, InterestRate = 5, LoanTerm = 25, StartDate = Start };
            TValueDocument doc = NewDocument();
            doc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = true;

            guide.FillDocument(doc);

            // 5% compounded semiannually, as the monthly rate with the same yield.
            double monthly = Math.Pow(1 + 0.05 / 2, 1.0 / 6) - 1;
            // A rate of 5% compounded semiannually equals (1.025)^(1/6) - 1 a month, about
            // 0.41239%.
            Assert.Equal(TVComputeMethod.Canadian, doc.ComputeSettings.ComputeMethod);
            Assert.Equal(300, doc.CashFlowMatrix.CashFlowLines[1].Number);
            Assert.Equal(Payment(300000, monthly, 300), doc.CashFlowMatrix.CashFlowLines[1].Amount, 0.011);
        }

        [Fact]
        public void CommercialLoan_SolvesThePaymentThenTheBalloon()
        {
            var guide = new CommercialLoanGuide { LoanAmount = 500000, InterestRate = 7.2, LoanTerm = 25, BalloonTerm = 5, StartDate = Start };
            TValueDocument doc = NewDocument();
            doc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = true;

            guide.FillDocument(doc);

            // Interest compounds daily at 7.2%/360 over the exact days between the dates.
            double daily = 1 + 0.072 / 360;
            // Exact days from Start to k months later: days(1) is 31, and days(2) is 60 because
            // February 2024 has 29 days.
            Func<int, double> days = k => (Start.AddMonths(k) - Start).TotalDays;
            // The present value of one unit paid on each of the 300 monthly dates; the level
            // payment is the loan divided by it.
            double discount = Enumerable.Range(1, 300).Sum(k => Math.Pow(daily, -days(k)));
            double payment = Math.Round(500000 / discount, 2, MidpointRounding.AwayFromZero);
            // The balloon is the loan grown to month 60, less each of the 60 payments grown from
            // its own date to month 60.
            double balloon = 500000 * Math.Pow(daily, days(60))
                - Enumerable.Range(1, 60).Sum(k => payment * Math.Pow(daily, days(60) - days(k)));

            var lines = doc.CashFlowMatrix.CashFlowLines;
            // The loan, the 60 payments, and then the balloon dated at month 60.
            Assert.Equal(3, lines.Count);
            Assert.Equal(60, lines[1].Number);
            Assert.Equal(payment, lines[1].Amount, 0.011);
            Assert.Equal(Start.AddMonths(60), lines[2].Date);
            // A tolerance of 0.05 allows the balloon to differ by up to five cents.
            Assert.Equal(balloon, lines[2].Amount, 0.05);
        }

        [Fact]
        public void AdjustableRateMortgage_StepsTheRateEachYearUpToTheCap()
        {
            var guide = new AdjustableRateMortgageGuide
            {
                LoanAmount = 200000, StartingInterestRate = 5, MaxRateIncrease = 1, RateCap = 8,
                LoanTerm = 30, ArmType = 5, StartDate = Start
            };
            TValueDocument doc = NewDocument();

            guide.FillDocument(doc);

            // Fixed 5 years at 5%, then 6% and 7% for a year each, then 8% to the end; each new
            // payment repays the balance left over the years that remain.
            double x0 = Payment(200000, 0.05 / 12, 360);
            // The balance left after 60 payments at 5%; x1 spreads it over the 300 months that
            // remain, and b72 and b84 repeat this for the next two years.
            double b60 = Balance(200000, 0.05 / 12, x0, 60);
            double x1 = Payment(b60, 0.06 / 12, 300);
            double b72 = Balance(b60, 0.06 / 12, x1, 12);
            double x2 = Payment(b72, 0.07 / 12, 288);
            double b84 = Balance(b72, 0.07 / 12, x2, 12);
            double x3 = Payment(b84, 0.08 / 12, 276);

            var lines = doc.CashFlowMatrix.CashFlowLines;
            // Payment series sit at odd indices and rate-change lines at 2, 4 and 6; the series
            // counts add up to 360.
            Assert.Equal(8, lines.Count);
            Assert.Equal(new[] { 60, 12, 12, 276 }, new[] { lines[1], lines[3], lines[5], lines[7] }.Select(l => l.Number));
            Assert.Equal(new[] { 6.0, 7.0, 8.0 }, new[] { lines[2], lines[4], lines[6] }.Select(l => l.NominalAnnualRate));
            Assert.Equal(Start.AddMonths(60), lines[2].Date);
            // The rate change is dated at month 60, and the next series begins a month later.
            Assert.Equal(Start.AddMonths(61), lines[3].Date);
            Assert.Equal(x0, lines[1].Amount, 0.011);
            Assert.Equal(x1, lines[3].Amount, 0.011);
            Assert.Equal(x2, lines[5].Amount, 0.011);
            Assert.Equal(x3, lines[7].Amount, 0.011);
        }

        [Fact]
        public void Lease_TiesTheAdvancePaymentsToThePaymentAndDatesTheResidualAtTheEnd()
        {
            var guide = new LeaseGuide
            {
                LeaseAmount = 30000, ResidualAmount = 15000, InterestRate = 6, Term = 3, AdvancedPayments = 2, StartDate = Start
            };
            TValueDocument doc = NewDocument();

            guide.FillDocument(doc);

            // The lease equals two payments now, 34 monthly payments from a month on, and the
            // residual at 36 months, all discounted at 0.5% a month.
            double v = 1 / 1.005;
            // Discount factors for the 34 payments from month 1 to month 34; the two advance
            // payments at Start count as 2, undiscounted.
            double annuity = Enumerable.Range(1, 34).Sum(k => Math.Pow(v, k));
            // Solves lease = (2 + annuity) × payment + the residual discounted over 36 months.
            double payment = Math.Round((30000 - 15000 * Math.Pow(v, 36)) / (2 + annuity), 2, MidpointRounding.AwayFromZero);

            var lines = doc.CashFlowMatrix.CashFlowLines;
            Assert.Equal(4, lines.Count);
            Assert.Equal("New Lease", doc.CashFlowMatrix.Label);
            Assert.Equal(Start, lines[1].Date);
            // The advance line holds both payments as one amount, so its tolerance is two cents.
            Assert.Equal(2 * payment, lines[1].Amount, 0.021);
            Assert.Equal(34, lines[2].Number);
            Assert.Equal(payment, lines[2].Amount, 0.011);
            Assert.Equal(Start.AddMonths(36), lines[3].Date);
            Assert.Equal(15000, lines[3].Amount);
        }

        [Fact]
        public void BlankDocument_HasOneLineWithTheDefaultCompounding()
        {
            TValueDocument doc = NewDocument();
            // The default compounding is set before filling, so the assert shows that the blank
            // line takes its compounding from it.
            doc.CashFlowSettings.DefaultCompoundPeriod = TVCompoundPeriod.Quarterly;

            new BlankDocumentGuide().FillDocument(doc);

            Assert.Single(doc.CashFlowMatrix.CashFlowLines);
            Assert.Equal(TVCompoundPeriod.Quarterly, doc.CashFlowMatrix.Compounding);
            Assert.False(doc.UndoRedoManager.IsUndoPossible);
        }

        [Fact]
        public void GuideSetter_RollsBackAValueTheEngineRejects()
        {
            var guide = new AutoLoanGuide { LoanTerm = 5 };

            // A term of 0 years puts 0 events on the scratch line, which the engine refuses.
            Assert.Throws<ArgumentException>(() => guide.LoanTerm = 0);

            // The rejected value is not kept: LoanTerm still reads 5.
            Assert.Equal(5, guide.LoanTerm);
            guide.KillTestDocument();
        }
    }
}
