/*
 * Checks the engine's solver against figures worked outside it. Each test builds a document, adds
 * lines with known, unknown or weighted-unknown amounts, and calls Calculate. It then compares the
 * solved amounts and the amortization schedule with annuity arithmetic done in the test itself.
 * The cases cover fixed-rate payments, a balloon solved on a second pass, weighted unknowns, a
 * mid-loan rate change, a zero rate, odd days under the Normal and Canadian methods, exact-day
 * compounding, and rounding carried into the last payment. The last tests check sorting after a
 * calculation and the error codes for refused input. The "Workspace" collection keeps xUnit from
 * running these tests in parallel with other classes of that collection.
 */
using System;
using System.IO;
using System.Linq;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Xunit;

namespace TValue.Tests
{
    /// <summary>
    /// The calculation the guides rest on. Every expected figure comes from the annuity formula
    /// (or a schedule worked by hand), not from the engine.
    /// </summary>
    [Collection("Workspace")]
    public class EngineCalculationTests : WorkspaceTest
    {
        /// <summary>
        /// A fixed start date keeps the AddMonths arithmetic and every expected date the same on
        /// each run, instead of depending on today.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 1, 15);

        [Fact]
        public void FixedRatePaymentIsSolvedSoTheLoanAmortizesToZero()
        {
            // NewDocument(6) gives a 6 % nominal annual rate, compounded monthly by default, which
            // is 0.005 a month: the rate used in the Annuity calls below.
            TValueDocument doc = NewDocument(6);
            Line(doc, PredefinedCustomEventNames.Loan, 100000, 1, Start);
            // Global.UNKNOWN marks the amount Calculate must solve for; the 360 payments begin one
            // month after the loan.
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 360, Start.AddMonths(1));

            doc.Calculate();

            // The payment 100000 * 0.005 / (1 - 1.005^-360) is about 599.55, so it is checked both
            // against the formula and as a literal.
            Assert.Equal(Annuity(100000, 0.005, 360), payment.Amount, 2);
            Assert.Equal(599.55, payment.Amount, 2);
            // 361 rows: one for the loan and one for each of the 360 payments.
            Assert.Equal(361, doc.AmortizationSchedule.Rows.Count);
            // Run in exact decimals with each month's interest rounded half up, the schedule
            // leaves 600.00 for the last payment.
            Assert.Equal(600.00, doc.AmortizationSchedule.Rows.Last().Amount, 2);
            // A zero closing balance shows that the last payment took up all of the rounding left
            // over from the cents.
            Assert.Equal(0, doc.AmortizationSchedule.Rows.Last().Balance, 2);
            // A successful Calculate leaves the matrix clean; the document tests show that an
            // amount edit marks it dirty again.
            Assert.False(doc.CashFlowMatrix.IsDirty);
        }

        [Fact]
        public void BalloonIsSolvedOnASecondCalculateWithThePaymentFixed()
        {
            TValueDocument doc = NewDocument(6);
            Line(doc, PredefinedCustomEventNames.Loan, 100000, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, TVConstants.Global.UNKNOWN, 360, Start.AddMonths(1));
            // The first pass fixes the payment amount at 599.55 for a full 360-month term.
            doc.Calculate();

            // Cutting the series to 60 payments keeps its solved amount. The new UNKNOWN line then
            // becomes the only unknown, so the second Calculate solves for it alone.
            payment.Number = 60;
            // payment.EndDate is the date of the 60th payment. A balloon on that date is the
            // balance still owed after that payment.
            CashFlowLine balloon = Line(doc, PredefinedCustomEventNames.Payment, TVConstants.Global.UNKNOWN, 1, payment.EndDate);
            doc.Calculate();

            // The payment is rounded to cents, as the engine stores it, so the balloon below is
            // derived from the same 599.55.
            double fixedPayment = Math.Round(Annuity(100000, 0.005, 360), 2);
            double growth = Math.Pow(1.005, 60);
            // This is the loan grown for 60 months minus the grown value of 60 payments: 100000 *
            // 1.005^60 ≈ 134,885.02, less 599.55 * (1.005^60 - 1) / 0.005 ≈ 41,830.62, which
            // leaves about 93,054.
            double remaining = 100000 * growth - fixedPayment * (growth - 1) / 0.005;
            Assert.Equal(fixedPayment, payment.Amount, 2);
            Assert.Equal(remaining, balloon.Amount, 2);
            // The balloon lands on the 60th payment's date, Start plus 60 months.
            Assert.Equal(Start.AddMonths(60), balloon.Date);
        }

        [Fact]
        public void WeightedUnknownIsThatMultipleOfTheSolvedAmount()
        {
            // A 10-payment lease at 1 % a month with two payments in advance:
            // 10,000 = 2X + X * (1 - 1.01^-10) / 0.01.
            TValueDocument doc = NewDocument(12);
            Line(doc, PredefinedCustomEventNames.Loan, 10000, 1, Start);
            // 2 * WEIGHTEDUNKNOWN asks for an amount twice the solved unknown X. Dated on the loan
            // date, it is paid in advance.
            CashFlowLine advance = Line(doc, PredefinedCustomEventNames.Payment, 2 * TVConstants.Global.WEIGHTEDUNKNOWN, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, TVConstants.Global.UNKNOWN, 10, Start.AddMonths(1));

            doc.Calculate();

            // (1 - 1.01^-10) / 0.01 ≈ 9.4713, so X = 10000 / 11.4713 ≈ 871.74, rounded to cents as
            // the engine stores it.
            double x = Math.Round(10000 / (2 + (1 - Math.Pow(1.01, -10)) / 0.01), 2);
            Assert.Equal(x, payment.Amount, 2);
            // The advance is exactly twice the rounded X, not twice the unrounded value.
            Assert.Equal(2 * x, advance.Amount, 2);
        }

        [Fact]
        public void RateChangeAppliesFromItsDate()
        {
            // 12 payments at 6 %, then the rate goes to 12 % for the last 12:
            // 10,000 * 1.005^12 * 1.01^12 = X * (s12(0.5 %) * 1.01^12 + s12(1 %)).
            TValueDocument doc = NewDocument(6);
            Line(doc, PredefinedCustomEventNames.Loan, 10000, 1, Start);
            CashFlowLine first = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 12, Start.AddMonths(1));
            // A RateChange line with amount 0 falls on the date of the 12th payment. From that
            // date on, its own 12 % rate and monthly compounding replace the document's 6 %.
            CashFlowLine change = Line(doc, PredefinedCustomEventNames.RateChange, 0, 1, first.EndDate);
            change.NominalAnnualRate = 12;
            change.EventRateCompounding = TVCompoundPeriod.Monthly;
            // The second series starts one month after the change, so all 12 of its payments run
            // at 1 % a month and all of the first 12 at 0.5 %.
            CashFlowLine second = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 12, first.EndDate.AddMonths(1));

            doc.Calculate();

            // s1 and s2 accumulate 12 payments at 0.5 % and at 1 %. The first series' accumulated
            // value is carried a further 12 months at 1 %, which is why s1 is multiplied by
            // 1.01^12.
            double s1 = (Math.Pow(1.005, 12) - 1) / 0.005;
            double s2 = (Math.Pow(1.01, 12) - 1) / 0.01;
            double x = 10000 * Math.Pow(1.005, 12) * Math.Pow(1.01, 12) / (s1 * Math.Pow(1.01, 12) + s2);
            Assert.Equal(x, first.Amount, 2);
            // Both UNKNOWN lines are solved as a single amount, so they must match exactly, with
            // no tolerance.
            Assert.Equal(first.Amount, second.Amount);
        }

        /// <summary>
        /// At a zero rate, 1200 over 12 payments is 100 each, and a zero loan must solve to a zero
        /// payment.
        /// </summary>
        [Theory]
        [InlineData(1200, 100)]
        [InlineData(0, 0)]
        public void ZeroRateSplitsTheLoanEvenly(double loan, double expected)
        {
            TValueDocument doc = NewDocument(0);
            Line(doc, PredefinedCustomEventNames.Loan, loan, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 12, Start.AddMonths(1));

            doc.Calculate();

            Assert.Equal(expected, payment.Amount, 2);
        }

        [Theory]
        [InlineData(TVYearLength.Y365, 365)]
        [InlineData(TVYearLength.Y360, 360)]
        public void NormalMethodGivesOddDaysSimpleInterestOverTheYearLength(TVYearLength yearLength, double daysInYear)
        {
            // Jan 1 to Feb 16 is one whole month and 15 odd days.
            TValueDocument doc = NewDocument(12);
            // The year length is only the divisor for the simple interest on the odd days; the
            // whole month still uses 1 %.
            doc.ComputeSettings.YearLength = yearLength;
            Line(doc, PredefinedCustomEventNames.Loan, 10000, 1, new DateTime(2024, 1, 1));
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 1, new DateTime(2024, 2, 16));

            doc.Calculate();

            // One month at 1 %, then 15 days of simple interest: over 365 days that is 10100 * (1
            // + 1.8 / 365) ≈ 10149.81, and over 360 days it is 10100 * 1.005 = 10150.50.
            Assert.Equal(10000 * 1.01 * (1 + 0.12 * 15 / daysInYear), payment.Amount, 2);
        }

        [Fact]
        public void CanadianMethodConvertsTheSemiAnnualRateToMonthly()
        {
            TValueDocument doc = NewDocument(6);
            // The Canadian method with a semiannual basis treats the nominal 6 % as 3 % per
            // half-year. The two settings below pick that basis and straight odd-day handling.
            doc.ComputeSettings.ComputeMethod = TVComputeMethod.Canadian;
            doc.ComputeSettings.CanadianYearBasis = TVCanadianYearBasis.CanadianSemiannualBasis;
            doc.ComputeSettings.CanadianOddDays = TVCanadianOddDays.OddDayStraight;
            Line(doc, PredefinedCustomEventNames.Loan, 100000, 1, Start);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 300, Start.AddMonths(1));

            doc.Calculate();

            // The monthly rate equivalent to 3 % a half-year is 1.03^(1/6) - 1 ≈ 0.4939 %, which
            // is slightly below 0.5 %.
            double monthly = Math.Pow(1.03, 1.0 / 6) - 1;
            Assert.Equal(Annuity(100000, monthly, 300), payment.Amount, 2);
            Assert.Equal(639.81, payment.Amount, 2);
        }

        [Fact]
        public void ExactDaysCompoundsDailyOverTheYearLength()
        {
            TValueDocument doc = NewDocument(6);
            // ExactDays compounding, with a 360-day year, compounds once per calendar day at 0.06
            // / 360.
            doc.CashFlowMatrix.Compounding = TVCompoundPeriod.ExactDays;
            doc.ComputeSettings.YearLength = TVYearLength.Y360;
            Line(doc, PredefinedCustomEventNames.Loan, 10000, 1, new DateTime(2024, 1, 1));
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 1, new DateTime(2024, 1, 31));

            doc.Calculate();

            // Jan 1 to Jan 31 is 30 days, so 10000 * (1 + 0.06/360)^30 ≈ 10050.12.
            Assert.Equal(10000 * Math.Pow(1 + 0.06 / 360, 30), payment.Amount, 2);
        }

        [Theory]
        // 1,000 at 1 % a month over 3: the payment is 340.0221. By hand, in cents: interest 10.00,
        // 6.70, 3.37 leaves 340.03 to pay last; in whole dollars (340): 10.00, 6.70, 3.37 leaves 340.07.
        [InlineData(false, 340.02, 340.03)]
        [InlineData(true, 340.00, 340.07)]
        public void LastPaymentAbsorbsTheRounding(bool wholeDollars, double payment, double lastPayment)
        {
            TValueDocument doc = NewDocument(12);
            // With whole dollars only, the solved 340.0221 is stored as 340 instead of 340.02.
            doc.ComputeSettings.IsWholeDollarOnly = wholeDollars;
            Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            CashFlowLine line = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 3, Start.AddMonths(1));

            doc.Calculate();

            Assert.Equal(payment, line.Amount, 2);
            // Skip(1) drops the loan row. The rounded cents are too small to change any month's
            // interest, so both cases show the same three interest amounts.
            Assert.Equal(new[] { 10.00, 6.70, 3.37 }, doc.AmortizationSchedule.Rows.Skip(1).Select(row => row.Interest).ToArray());
            Assert.Equal(lastPayment, doc.AmortizationSchedule.Rows.Last().Amount, 2);
            Assert.Equal(0, doc.AmortizationSchedule.Rows.Last().Balance, 2);
            // In both cases the last payment differs from the series amount, and the flag for
            // showing a rounding message is set.
            Assert.True(doc.CashFlowMatrix.IsRoundingMessageRequired);
        }

        [Fact]
        public void SortAfterCalculateKeepsTheLastPaymentSoTheScheduleEndsAtZero()
        {
            // 250,000 at 6.5 % over 360 months, the payments entered before the loan: the payment
            // is 1580.17, and run by hand in cents the last payment is 1580.55.
            TValueDocument doc = NewDocument(6.5);
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 360, Start.AddMonths(1));
            // The loan is entered after its payments, so the lines are out of date order when
            // Calculate runs.
            Line(doc, PredefinedCustomEventNames.Loan, 250000, 1, Start);
            doc.Calculate();

            // Sorting after the calculation, then rebuilding the schedule, must keep the engine's
            // adjusted last payment. Otherwise the final balance would not come out at zero.
            doc.CashFlowMatrix.CashFlowLines.SortAll();
            doc.AmortizationSchedule.GenerateSchedule();

            // 250000 at 0.065/12 over 360 months gives a payment of about 1580.17.
            Assert.Equal(Math.Round(Annuity(250000, 0.065 / 12, 360), 2), payment.Amount, 2);
            Assert.Equal(1580.55, doc.AmortizationSchedule.Rows.Last().Amount, 2);
            Assert.Equal(0, doc.AmortizationSchedule.Rows.Last().Balance, 2);
        }

        [Fact]
        public void UnknownThatWouldBeNegativeIsRefused()
        {
            TValueDocument doc = NewDocument(0);
            Line(doc, PredefinedCustomEventNames.Loan, 1000, 1, Start);
            // At a zero rate, a known 2000 payment already exceeds the 1000 loan. The unknown
            // would have to be -1000, which the engine refuses.
            Line(doc, PredefinedCustomEventNames.Payment, 2000, 1, Start.AddMonths(1));
            CashFlowLine payment = Line(doc, PredefinedCustomEventNames.Payment, Global.UNKNOWN, 1, Start.AddMonths(2));

            InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => doc.Calculate());

            Assert.EndsWith("[E 161]", ex.Message);
            // The refused calculation leaves the unknown line marked UNKNOWN instead of writing a
            // partial result.
            Assert.Equal(Global.UNKNOWN, payment.Amount);
        }

        [Theory]
        [InlineData("Number", "[E 103]")]
        [InlineData("Amount", "[E 100]")]
        [InlineData("Rate", "[E 101]")]
        [InlineData("Date", "[E 104]")]
        [InlineData("Compounding", "[E 164]")]
        public void SettersRejectBadValuesWithACode(string what, string code)
        {
            TValueDocument doc = NewDocument(6);
            // The line starts with valid values, which the asserts at the end check were kept.
            CashFlowLine line = Line(doc, PredefinedCustomEventNames.Loan, 1000, 12, Start);
            // The Canadian method is set first, so the Compounding case runs under it.
            doc.ComputeSettings.ComputeMethod = TVComputeMethod.Canadian;
            Action set;
            switch (what)
            {
                // The bad values are: zero events, a negative amount, a 1001 % rate, and a date in
                // the year 1800.
                case "Number": set = () => line.Number = 0; break;
                case "Amount": set = () => line.Amount = -1; break;
                case "Rate": set = () => line.NominalAnnualRate = 1001; break;
                case "Date": set = () => line.Date = new DateTime(1800, 1, 1); break;
                // Any `what` that is not named falls to the Compounding case; only "Compounding"
                // reaches it here.
                default: set = () => doc.CashFlowMatrix.Compounding = TVCompoundPeriod.None; break;
            }

            // Every refused setter throws ArgumentException, and its message ends with the code in
            // brackets.
            ArgumentException ex = Assert.Throws<ArgumentException>(set);

            Assert.EndsWith(code, ex.Message);
            // Whichever setter threw, every value is left as it was before the refused set.
            Assert.Equal(1000, line.Amount);
            Assert.Equal(12, line.Number);
            Assert.Equal(Start, line.Date);
            Assert.Equal(TVCompoundPeriod.Monthly, doc.CashFlowMatrix.Compounding);
        }
    }
}
