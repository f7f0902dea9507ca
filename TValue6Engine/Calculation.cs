using System;
using System.Collections.Generic;
using System.Linq;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// Calculate: solves a document's unknown amount so that its balance ends at zero, then builds
    /// the rounded amortization schedule.
    /// <para>
    /// Each line is a series of dated events. A positive event (loan, lease) adds to the balance,
    /// a negative one (payment, residual) takes from it, a special one (rate change) sets the rate
    /// and compounding from its date on. Between two events interest accrues on the principal:
    /// with the Normal method at the annual rate over the compounding periods per year (ExactDays:
    /// the year length), compounded over the whole compounding periods between the dates, plus
    /// simple interest at rate / year length for the odd days; with the Canadian method the
    /// semi-annual rate is turned into the equivalent rate per compounding period,
    /// (1 + r/2)^(2/m) - 1, and odd days earn it pro rata (straight). With compounding None the
    /// interest is simple and is paid before principal. With compounding, accrued interest joins
    /// the principal at each advance or payment.
    /// </para>
    /// <para>
    /// Every line whose amount is UNKNOWN is the unknown X, every k * WEIGHTEDUNKNOWN is k X. The
    /// final balance is linear in X (piecewise linear with None), so Newton's step finds X. X is
    /// rounded to cents (whole dollars when IsWholeDollarOnly) and written into those lines, which
    /// are then known; the schedule rounds each interest to cents and the last payment takes what
    /// is left: the last solved payment, or the last payment when an advance was solved. The
    /// matrix keeps that line and amount as its rounding adjustment.
    /// </para>
    /// </summary>
    internal static class Calculation
    {
        internal const string PrepaidInterestName = "Prepaid Interest";

        internal static void Run(TValueDocument doc)
        {
            CashFlowMatrix matrix = doc.CashFlowMatrix;
            List<Event> events = BuildEvents(doc);
            List<CashFlowLine> unknownLines = events.Where(e => e.Weight > 0).Select(e => e.Line).Distinct().ToList();
            if (unknownLines.Count > 0)
            {
                double x = Round(Solve(doc, events), doc.ComputeSettings.IsWholeDollarOnly ? 0 : 2);
                if (x < 0)
                    throw new InvalidOperationException("The unknown amount comes out below zero, so these cash flows cannot balance. Check the amounts and dates. [E 161]");

                foreach (Event e in events.Where(e => e.Weight > 0))
                    e.Amount = Round(e.Weight * x, 2);

                // The solved amounts are one undoable step.
                doc.UndoRedoManager.BeginBatch();
                try
                {
                    foreach (CashFlowLine line in unknownLines)
                        line.Amount = Round(line.UnknownWeight * x, 2);
                }
                finally
                {
                    doc.UndoRedoManager.EndBatch();
                }

                // Newton's step on the rounded schedule; the slope is what one more dollar on
                // that payment does to the final balance (-1 when it is the last event).
                int last = events.FindLastIndex(e => e.Sign < 0 && e.Weight > 0);
                if (last < 0)
                    last = events.FindLastIndex(e => e.Sign < 0);
                double adjustment = 0;
                if (last >= 0)
                {
                    double left = Simulate(doc, events, true, 0, last, 0, null).A;
                    double slope = Simulate(doc, events, true, 0, last, 1, null).A - left;
                    for (int pass = 0; pass < 5 && left != 0 && slope < 0; pass++)
                    {
                        adjustment = Round(adjustment - left / slope, 2);
                        left = Simulate(doc, events, true, 0, last, adjustment, null).A;
                    }
                    matrix.RoundingLine = events[last].Line;
                }
                matrix.RoundingAdjustment = adjustment;
                matrix.IsRoundingMessageRequired = adjustment != 0;
            }
            else
            {
                matrix.IsRoundingMessageRequired = false;
            }

            BuildRows(doc, events);
            matrix.IsDirty = false;
        }

        /// <summary>Builds the rows from the lines as they stand, solving first if an unknown is left.</summary>
        internal static void BuildSchedule(TValueDocument doc)
        {
            List<Event> events = BuildEvents(doc);
            if (events.Any(e => e.Weight > 0))
                Run(doc);
            else
                BuildRows(doc, events);
        }

        private static void BuildRows(TValueDocument doc, List<Event> events)
        {
            CashFlowMatrix matrix = doc.CashFlowMatrix;
            List<AmortizationScheduleRow> rows = new List<AmortizationScheduleRow>();
            int last = events.FindLastIndex(e => e.Line == matrix.RoundingLine);
            Simulate(doc, events, true, 0, last, matrix.RoundingAdjustment, rows);
            doc.AmortizationSchedule.Rows = rows;
        }

        /// <summary>The events of every line in date order; lines on the same date keep their order.</summary>
        private static List<Event> BuildEvents(TValueDocument doc)
        {
            List<Event> events = new List<Event>();
            CashFlowLinesObservableCollection lines = doc.CashFlowMatrix.CashFlowLines;
            for (int i = 0; i < lines.Count; i++)
            {
                CashFlowLine line = lines[i];
                if (line.CustomEvent == null)
                    throw new InvalidOperationException(string.Format("Line {0} has no event. Choose an event for it and calculate again. [E 111]", i + 1));

                int sign = line.CustomEvent.BaseType == CustomEventBaseType.Positive ? 1
                    : line.CustomEvent.BaseType == CustomEventBaseType.Negative ? -1 : 0;
                int weight = sign == 0 ? 0 : line.UnknownWeight;
                for (int j = 0; j < line.Number; j++)
                {
                    DateTime date;
                    try
                    {
                        date = line.DateOf(j);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new InvalidOperationException(string.Format("The series on line {0} runs past the last date the calendar allows. [E 104]", i + 1));
                    }
                    events.Add(new Event
                    {
                        Date = date,
                        Line = line,
                        IsFirstOfSeries = j == 0,
                        Sign = sign,
                        Weight = weight,
                        Amount = sign == 0 || weight > 0 ? 0 : line.Amount
                    });
                }
            }
            return events.OrderBy(e => e.Date).ToList();
        }

        /// <summary>Newton's step on the final balance; one step is exact when it is linear in X.</summary>
        private static double Solve(TValueDocument doc, List<Event> events)
        {
            double x = 0;
            for (int step = 0; step < 100; step++)
            {
                Lin left = Simulate(doc, events, false, x, -1, 0, null);
                if (left.B == 0 || double.IsNaN(left.B) || double.IsNaN(left.A))
                    break;
                double next = -left.A / left.B;
                if (Math.Abs(next - x) <= 1e-9 * Math.Max(1, Math.Abs(next)))
                    return next;
                x = next;
            }
            throw new InvalidOperationException("The unknown amount cannot be solved for these cash flows. Check the amounts, dates and rate. [E 161]");
        }

        /// <summary>
        /// Runs the events and returns the final balance as A + B X. When solving, the unknown
        /// events count as their weight times X and nothing is rounded (the branches of simple
        /// interest are taken at x). For the schedule, amounts are known, interest and balances
        /// are rounded to cents and the payment at adjusted carries the adjustment; rows, if
        /// given, receive one row per event.
        /// </summary>
        private static Lin Simulate(TValueDocument doc, List<Event> events, bool schedule, double x, int adjusted, double adjustment, List<AmortizationScheduleRow> rows)
        {
            ComputeSettings settings = doc.ComputeSettings;
            Rate rate = new Rate(doc.CashFlowMatrix.NominalAnnualRate, doc.CashFlowMatrix.Compounding, settings);
            Lin principal = Lin.Zero;
            Lin accrued = Lin.Zero;
            for (int n = 0; n < events.Count; n++)
            {
                Event e = events[n];
                Lin interest = n == 0 ? Lin.Zero : rate.Interest(principal, events[n - 1].Date, e.Date);
                if (schedule)
                    interest = interest.Rounded();
                accrued += interest;

                Lin amount = schedule
                    ? new Lin(e.Amount + (n == adjusted ? adjustment : 0), 0)
                    : new Lin(e.Amount, e.Weight);
                Lin before = principal;
                if (e.Sign == 0)
                {
                    rate = new Rate(e.Line.NominalAnnualRate, e.Line.EventRateCompounding, settings);
                }
                else
                {
                    if (rate.Compounds)
                    {
                        principal += accrued;
                        accrued = Lin.Zero;
                    }

                    if (e.Sign > 0)
                    {
                        principal += amount;
                    }
                    else if (accrued.At(x) <= amount.At(x))
                    {
                        principal -= amount - accrued;
                        accrued = Lin.Zero;
                    }
                    else
                    {
                        accrued -= amount;
                    }
                }

                if (schedule)
                {
                    principal = principal.Rounded();
                    accrued = accrued.Rounded();
                }

                if (rows != null)
                {
                    rows.Add(new AmortizationScheduleRow
                    {
                        Date = e.Date,
                        EventName = e.Line.CustomEvent.Name,
                        Amount = e.Sign == 0 ? 0 : amount.A,
                        Interest = interest.A,
                        Principal = e.Sign < 0 ? Round(before.A - principal.A, 2) : 0,
                        Balance = Round(principal.A + accrued.A, 2)
                    });

                    // Interest paid in advance on the loan's date; it is paid, so the balance keeps.
                    int prepaidDays = e.Line.PointsAndFeesSeriesInfo_PrepaidInterestDays;
                    if (e.Sign > 0 && e.IsFirstOfSeries && e.Line.SpecialSeriesType == TVSpecialSeriesType.PointsAndFees && prepaidDays > 0)
                    {
                        double prepaid = Round(rate.SimpleInterest(amount.A, prepaidDays), 2);
                        rows.Add(new AmortizationScheduleRow
                        {
                            Date = e.Date,
                            EventName = PrepaidInterestName,
                            Amount = prepaid,
                            Interest = prepaid,
                            Principal = 0,
                            Balance = Round(principal.A + accrued.A, 2)
                        });
                    }
                }
            }
            return principal + accrued;
        }

        private static double Round(double value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        private class Event
        {
            public DateTime Date;
            public CashFlowLine Line;
            public bool IsFirstOfSeries;
            /// <summary>+1 adds to the balance, -1 takes from it, 0 changes the rate.</summary>
            public int Sign;
            /// <summary>k when the amount is k times the unknown, else 0.</summary>
            public int Weight;
            /// <summary>The known amount; for an unknown event 0 until it is solved.</summary>
            public double Amount;
        }

        /// <summary>An amount A + B X in the unknown X.</summary>
        private struct Lin
        {
            public static readonly Lin Zero = new Lin(0, 0);
            public readonly double A;
            public readonly double B;

            public Lin(double a, double b)
            {
                A = a;
                B = b;
            }

            public double At(double x) { return A + B * x; }
            /// <summary>To cents, by way of 6 places so that float noise (1.005 - 1 is 0.004999...) does not round a half cent down.</summary>
            public Lin Rounded() { return new Lin(Round(Round(A, 6), 2), B); }

            public static Lin operator +(Lin p, Lin q) { return new Lin(p.A + q.A, p.B + q.B); }
            public static Lin operator -(Lin p, Lin q) { return new Lin(p.A - q.A, p.B - q.B); }
            public static Lin operator *(Lin p, double f) { return new Lin(p.A * f, p.B * f); }
        }

        /// <summary>The rate in force, with the compute settings that say how it accrues.</summary>
        private class Rate
        {
            private readonly double annual;
            private readonly TVCompoundPeriod compounding;
            private readonly bool isCanadian;
            private readonly double yearLength;

            public Rate(double percent, TVCompoundPeriod compounding, ComputeSettings settings)
            {
                CashFlowMatrix.CheckCompounding(compounding, settings.ComputeMethod);
                annual = percent / 100;
                this.compounding = compounding;
                isCanadian = settings.ComputeMethod == TVComputeMethod.Canadian;
                yearLength = settings.YearLength == TVYearLength.Y360 ? 360 : 365;
            }

            public bool Compounds { get { return compounding != TVCompoundPeriod.None; } }

            public double SimpleInterest(double amount, int days)
            {
                return amount * annual * days / yearLength;
            }

            public Lin Interest(Lin principal, DateTime from, DateTime to)
            {
                int days = (to - from).Days;
                if (days <= 0 || annual == 0)
                    return Lin.Zero;
                if (!Compounds)
                    return principal * SimpleInterest(1, days);

                double m = PeriodsPerYear();
                double periodic = isCanadian ? Math.Pow(1 + annual / 2, 2 / m) - 1 : annual / m;
                int whole, odd;
                WholePeriods(from, to, out whole, out odd);
                double factor = Math.Pow(1 + periodic, whole) * (1 + periodic * m * odd / yearLength);
                if (!(1 + periodic > 0) || !(factor > 0) || double.IsInfinity(factor))
                    throw new InvalidOperationException("The interest rate is out of range for its compounding period. [E 101]");
                return principal * (factor - 1);
            }

            private double PeriodsPerYear()
            {
                switch (compounding)
                {
                    case TVCompoundPeriod.ExactDays: return yearLength;
                    case TVCompoundPeriod.Weekly: return 52;
                    case TVCompoundPeriod.BiWeekly: return 26;
                    case TVCompoundPeriod.Quarterly: return 4;
                    case TVCompoundPeriod.SemiAnnual: return 2;
                    case TVCompoundPeriod.Annual: return 1;
                    default: return 12;
                }
            }

            /// <summary>
            /// The whole compounding periods between two dates and the odd days left. Months are
            /// counted from either end, whichever leaves fewer odd days, so month-end series such
            /// as Jan 31, Feb 28, Mar 31 are whole months.
            /// </summary>
            private void WholePeriods(DateTime from, DateTime to, out int whole, out int odd)
            {
                int days = (to - from).Days;
                int months;
                switch (compounding)
                {
                    case TVCompoundPeriod.ExactDays: whole = days; odd = 0; return;
                    case TVCompoundPeriod.Weekly: whole = days / 7; odd = days % 7; return;
                    case TVCompoundPeriod.BiWeekly: whole = days / 14; odd = days % 14; return;
                    case TVCompoundPeriod.Quarterly: months = 3; break;
                    case TVCompoundPeriod.SemiAnnual: months = 6; break;
                    case TVCompoundPeriod.Annual: months = 12; break;
                    default: months = 1; break;
                }

                int forward = 0;
                while (from.AddMonths((forward + 1) * months) <= to)
                    forward++;
                int forwardOdd = (to - from.AddMonths(forward * months)).Days;

                int backward = 0;
                while (to.AddMonths(-(backward + 1) * months) >= from)
                    backward++;
                int backwardOdd = (to.AddMonths(-backward * months) - from).Days;

                if (backwardOdd < forwardOdd)
                {
                    whole = backward;
                    odd = backwardOdd;
                }
                else
                {
                    whole = forward;
                    odd = forwardOdd;
                }
            }
        }
    }
}
