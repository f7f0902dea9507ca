/*
 * Checks the document model apart from the solver. It covers the defaults Add gives a new line,
 * end-date arithmetic, stable sorting, the dirty flags, undo and redo granularity, and saving and
 * loading the TV6, TV5 and TV4 formats. FilledDocument builds one loan document that several tests
 * share. Describe flattens each line into one string so that two documents can be compared field
 * by field. Files are written under folder, and the "Workspace" collection keeps these tests from
 * running in parallel with the other classes of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Xunit;

namespace TValue.Tests
{
    /// <summary>The document rules: line defaults, edits, undo and the files.</summary>
    [Collection("Workspace")]
    public class EngineDocumentTests : WorkspaceTest
    {
        /// <summary>
        /// Jan 31 makes month steps hit the month-end clamp: one month later is Feb 29 in the leap
        /// year 2024.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 1, 31);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AddGivesTheLineDefaults(bool secondDateSameAsFirst)
        {
            TValueDocument doc = NewDocument();
            // The setting decides whether the line after a loan takes the loan's date or the date
            // one period later.
            doc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = secondDateSameAsFirst;

            // A new first line takes the default event, today's date, a single event and a monthly
            // period.
            CashFlowLine loan = doc.CashFlowMatrix.CashFlowLines.Add();
            Assert.Same(doc.CashFlowSettings.DefaultEvent, loan.CustomEvent);
            Assert.Equal(DateTime.Today, loan.Date);
            Assert.Equal(1, loan.Number);
            Assert.Equal(TVEventPeriod.Monthly, loan.Period);
            // Making this line a Loan is what makes the next Add choose a payment from the same
            // group.
            loan.CustomEvent = doc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
            loan.Date = Start;

            // After a loan comes a payment of its group, a period later unless asked otherwise.
            CashFlowLine payment = doc.CashFlowMatrix.CashFlowLines.Add();
            Assert.Equal(PredefinedCustomEventNames.Payment, payment.CustomEvent.Name);
            // Jan 31 plus one month is clamped to Feb 29, because 2024 is a leap year.
            Assert.Equal(secondDateSameAsFirst ? Start : new DateTime(2024, 2, 29), payment.Date);
            payment.Number = 12;

            // A later line starts a period after the previous line's last event.
            CashFlowLine next = doc.CashFlowMatrix.CashFlowLines.Add();
            Assert.Equal(PredefinedCustomEventNames.Payment, next.CustomEvent.Name);
            // The expected date is computed from EndDate, so it holds whichever date the payment
            // took.
            Assert.Equal(payment.EndDate.AddMonths(1), next.Date);
        }

        [Fact]
        public void EndDateFollowsTheSeriesAndAddPeriodsToDateMovesByItsPeriod()
        {
            TValueDocument doc = NewDocument();
            CashFlowLine line = doc.CashFlowMatrix.CashFlowLines.Add();
            line.Date = Start;
            line.Number = 3;
            // Three monthly events from Jan 31 fall on Jan 31, Feb 29 and Mar 31. Mar 31 rather
            // than Mar 29 shows that each date is counted from the start date, not from the
            // previous clamped date.
            Assert.Equal(new DateTime(2024, 3, 31), line.EndDate);

            line.Period = TVEventPeriod.Quarterly;
            // Quarterly, the three events are Jan 31, Apr 30 and Jul 31.
            Assert.Equal(new DateTime(2024, 7, 31), line.EndDate);

            // Two quarters is six months, so the start date moves from Jan 31 to Jul 31.
            line.AddPeriodsToDate(2);
            Assert.Equal(new DateTime(2024, 7, 31), line.Date);
        }

        [Fact]
        public void SortAllOrdersByDateKeepingSameDateLinesInOrder()
        {
            TValueDocument doc = NewDocument();
            CashFlowLinesObservableCollection lines = doc.CashFlowMatrix.CashFlowLines;
            CashFlowLine late = lines.Add();
            late.Date = Start.AddMonths(5);
            CashFlowLine firstOnStart = lines.Add();
            firstOnStart.Date = Start;
            CashFlowLine secondOnStart = lines.Add();
            secondOnStart.Date = Start;
            // The history is cleared so that the sort is the only step on the undo stack.
            doc.UndoRedoManager.Clear();

            lines.SortAll();

            // The two lines dated Start keep their entry order, so the sort is stable.
            Assert.Equal(new[] { firstOnStart, secondOnStart, late }, lines.ToArray());
            doc.UndoRedoManager.Undo();
            // One Undo restores the whole pre-sort order, so the sort is a single undo step.
            Assert.Equal(new[] { late, firstOnStart, secondOnStart }, lines.ToArray());
        }

        [Fact]
        public void EditsMarkTheDocumentChangedAndUndoRedoStepThroughThem()
        {
            TValueDocument doc = NewDocument();
            CashFlowLinesObservableCollection lines = doc.CashFlowMatrix.CashFlowLines;
            CashFlowLine first = lines.Add();
            // The flags and the history are reset so that what follows counts only the edits made
            // after this point.
            doc.IsDirty = false;
            doc.CashFlowMatrix.IsDirty = false;
            doc.UndoRedoManager.Clear();
            List<string> notices = new List<string>();
            doc.UndoRedoManager.PropertyChanged += (sender, e) => notices.Add(e.PropertyName);

            // An amount edit marks both the document and its matrix as dirty.
            first.Amount = Global.UNKNOWN;
            Assert.True(doc.IsDirty);
            Assert.True(doc.CashFlowMatrix.IsDirty);
            CashFlowLine second = lines.Add();
            // Three undoable steps now exist: the amount edit, the Add and the Remove.
            lines.Remove(first);

            Assert.Equal(new[] { second }, lines.ToArray());
            Assert.True(doc.UndoRedoManager.IsUndoPossible);
            Assert.Contains("IsUndoPossible", notices);

            // Undo(2) reverts the Remove and the Add, leaving the first line with its UNKNOWN
            // amount.
            doc.UndoRedoManager.Undo(2);
            Assert.Equal(new[] { first }, lines.ToArray());
            Assert.Equal(Global.UNKNOWN, first.Amount);
            Assert.True(doc.UndoRedoManager.IsRedoPossible);

            // The third Undo restores the amount a new line had, 0, and empties the stack.
            doc.UndoRedoManager.Undo();
            Assert.Equal(0, first.Amount);
            Assert.False(doc.UndoRedoManager.IsUndoPossible);

            // Redo(3) replays all three steps in order and leaves nothing to redo.
            doc.UndoRedoManager.Redo(3);
            Assert.Equal(new[] { second }, lines.ToArray());
            Assert.Equal(Global.UNKNOWN, first.Amount);
            Assert.False(doc.UndoRedoManager.IsRedoPossible);
        }

        [Fact]
        public void CalculateIsOneUndoStep()
        {
            TValueDocument doc = NewDocument();
            // The loan, the advance and the 10 payments come from three Adds, each taking the Add
            // defaults for event and date.
            doc.CashFlowMatrix.NominalAnnualRate = 12;
            CashFlowLine loan = doc.CashFlowMatrix.CashFlowLines.Add();
            loan.Amount = 1000;
            loan.Date = Start;
            CashFlowLine advance = doc.CashFlowMatrix.CashFlowLines.Add();
            advance.Amount = 2 * TVConstants.Global.WEIGHTEDUNKNOWN;
            advance.Date = Start;
            CashFlowLine payment = doc.CashFlowMatrix.CashFlowLines.Add();
            payment.Amount = Global.UNKNOWN;
            payment.Number = 10;
            doc.UndoRedoManager.Clear();

            doc.Calculate();
            // A single Undo reverts every amount Calculate wrote, and nothing else is left on the
            // stack.
            doc.UndoRedoManager.Undo();

            Assert.Equal(2 * TVConstants.Global.WEIGHTEDUNKNOWN, advance.Amount);
            Assert.Equal(Global.UNKNOWN, payment.Amount);
            Assert.False(doc.UndoRedoManager.IsUndoPossible);
        }

        [Fact]
        public void ComputeSettingChangeMarksTheDocumentChangedAndIsUndone()
        {
            TValueDocument doc = NewDocument();
            doc.IsDirty = false;
            doc.UndoRedoManager.Clear();

            // A change to the document's own compute settings marks the document as dirty and is
            // recorded for undo.
            doc.ComputeSettings.YearLength = TVYearLength.Y360;
            Assert.True(doc.IsDirty);

            doc.UndoRedoManager.Undo();
            Assert.Equal(TVYearLength.Y365, doc.ComputeSettings.YearLength);
            Assert.False(doc.UndoRedoManager.IsUndoPossible);
            // The workspace default stays Y365, so a document's compute settings are kept apart
            // from the workspace defaults.
            Assert.Equal(TVYearLength.Y365, Workspace.SingletonInstance.DefaultComputeSettings.YearLength);
        }

        [Fact]
        public void Tv6RoundTripKeepsTheWholeDocument()
        {
            TValueDocument doc = FilledDocument();
            // The document is calculated before it is saved, so the file holds the solved payment
            // amounts.
            doc.Calculate();
            string path = Path.Combine(folder, "Loan.TV6");

            doc.Save(path);

            Assert.False(doc.IsDirty);
            Assert.Equal(folder, doc.DirectoryName);
            // FileName has no extension, and FileExtension has no dot and keeps the case it was
            // given.
            Assert.Equal("Loan", doc.FileName);
            Assert.Equal("TV6", doc.FileExtension);
            Assert.Equal(path, doc.FullPath);

            TValueDocument copy = NewDocument();
            // The copy is given a line of its own first, so Load must replace the lines rather
            // than add to them.
            copy.CashFlowMatrix.CashFlowLines.Add();
            copy.Load(path);

            // A file in the current format loads without a warning, as a clean document with an
            // empty undo history.
            Assert.Null(copy.LoadWarning);
            Assert.False(copy.IsDirty);
            Assert.False(copy.UndoRedoManager.IsUndoPossible);
            Assert.Equal(path, copy.FullPath);
            // The newline in the label survives the round trip.
            Assert.Equal("Car\nloan", copy.CashFlowMatrix.Label);
            Assert.Equal(7.5, copy.CashFlowMatrix.NominalAnnualRate);
            Assert.Equal(TVCompoundPeriod.Quarterly, copy.CashFlowMatrix.Compounding);
            Assert.Equal(TVComputeMethod.Normal, copy.ComputeSettings.ComputeMethod);
            Assert.Equal(TVYearLength.Y360, copy.ComputeSettings.YearLength);
            // Describe formats amounts with "R", so they must match to the last bit.
            Assert.Equal(Describe(doc), Describe(copy));

            // A schedule rebuilt from the loaded lines must give the same amounts and end at zero.
            copy.AmortizationSchedule.GenerateSchedule();
            Assert.Equal(doc.AmortizationSchedule.Rows.Select(row => row.Amount), copy.AmortizationSchedule.Rows.Select(row => row.Amount));
            Assert.Equal(0, copy.AmortizationSchedule.Rows.Last().Balance, 2);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Tv5CannotHoldPointsAndFees(bool withPoints)
        {
            TValueDocument doc = FilledDocument();
            if (withPoints)
            {
                // The first line, the loan, becomes a points-and-fees series with 15
                // prepaid-interest days.
                doc.CashFlowMatrix.CashFlowLines[0].SpecialSeriesType = TVSpecialSeriesType.PointsAndFees;
                doc.CashFlowMatrix.CashFlowLines[0].PointsAndFeesSeriesInfo_PrepaidInterestDays = 15;
            }
            string path = Path.Combine(folder, "Loan.TV5");

            string message;
            // CanSave checks the target format without writing anything. Its message is non-null
            // in both cases, because Contains is called on it either way.
            bool canSave = doc.CanSave(path, out message);

            Assert.Equal(!withPoints, canSave);
            Assert.Equal(withPoints, message.Contains("434"));
            if (withPoints)
            {
                // Save refuses with the same code that CanSave reported, and it writes no file.
                InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => doc.Save(path));
                Assert.Contains("[E 434]", ex.Message);
                Assert.False(File.Exists(path));
            }
            else
            {
                doc.Save(path);
                // A successful save switches the document to the extension it was saved under.
                Assert.Equal("TV5", doc.FileExtension);
                Assert.True(File.Exists(path));
            }
        }

        [Fact]
        public void Tv4IsReadButNotWritten()
        {
            TValueDocument doc = FilledDocument();
            string tv5 = Path.Combine(folder, "Old.TV5");
            doc.Save(tv5);
            string tv4 = Path.ChangeExtension(tv5, ".TV4");
            // The TV5 file is copied under a .TV4 name; this is the file the TV4 load reads.
            File.Copy(tv5, tv4);

            TValueDocument old = NewDocument();
            old.Load(tv4);

            Assert.Equal("TV4", old.FileExtension);
            // The older format loads, with a warning, and gives the same lines.
            Assert.NotNull(old.LoadWarning);
            Assert.Equal(Describe(doc), Describe(old));
            string message;
            // Saving back to TV4 is refused for a reason other than 434. Save with no path targets
            // FullPath and throws.
            Assert.False(old.CanSave(old.FullPath, out message));
            Assert.DoesNotContain("434", message);
            Assert.Throws<InvalidOperationException>(() => old.Save());
        }

        [Fact]
        public void LoadOfAFileThatIsNotADocumentFailsAndChangesNothing()
        {
            TValueDocument doc = FilledDocument();
            string path = Path.Combine(folder, "Notes.TV6");
            // Plain text with a document extension, so only the content can make the load fail.
            File.WriteAllText(path, "not a document");
            string before = Describe(doc);

            // ThrowsAny is used because only the code at the end of the message is pinned, not the
            // exception type.
            Exception ex = Assert.ThrowsAny<Exception>(() => doc.Load(path));

            Assert.EndsWith("[E 2001]", ex.Message);
            // A failed load changes no line, and the path stays empty because the document was
            // never saved.
            Assert.Equal(before, Describe(doc));
            Assert.Equal("", doc.DirectoryName);
        }

        /// <summary>A quarterly loan at 7.5 % over a 360-day year with a solved payment series.</summary>
        private static TValueDocument FilledDocument()
        {
            // The payment line takes the defaults that come after a loan: a payment due one month
            // later.
            TValueDocument doc = NewDocument();
            doc.CashFlowMatrix.Label = "Car\nloan";
            doc.CashFlowMatrix.NominalAnnualRate = 7.5;
            doc.CashFlowMatrix.Compounding = TVCompoundPeriod.Quarterly;
            doc.ComputeSettings.YearLength = TVYearLength.Y360;
            CashFlowLine loan = doc.CashFlowMatrix.CashFlowLines.Add();
            loan.CustomEvent = doc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
            loan.Amount = 25000;
            loan.Date = Start;
            CashFlowLine payment = doc.CashFlowMatrix.CashFlowLines.Add();
            // With 20 events and UNKNOWN as its amount, the payment series is what Calculate
            // solves.
            payment.Amount = Global.UNKNOWN;
            payment.Number = 20;
            return doc;
        }

        private static string Describe(TValueDocument doc)
        {
            // The lines are joined with "; " and each line's fields with commas. "R" keeps full
            // double precision, and dates are compared by day only.
            return string.Join("; ", doc.CashFlowMatrix.CashFlowLines.Select(line => string.Join(",",
                line.CustomEvent.Name, line.Amount.ToString("R"), line.Number, line.Date.ToString("yyyy-MM-dd"), line.Period,
                line.NominalAnnualRate, line.EventRateCompounding, line.SpecialSeriesType, line.PointsAndFeesSeriesInfo_PrepaidInterestDays)));
        }
    }
}
