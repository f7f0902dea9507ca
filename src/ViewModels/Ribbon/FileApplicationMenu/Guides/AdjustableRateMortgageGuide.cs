/*
 * Builds an adjustable-rate mortgage into a new document. The bound properties hold the loan
 * inputs. Each setter first tries its value on a private test document created on demand; if that
 * fails it rolls the field back and rethrows, and it notifies only on success. KillTestDocument
 * releases the test document. FillDocument lays out a loan line and a fixed-rate payment run for
 * the first ArmType years. It then adds rate-change and payment lines that step the rate by
 * MaxRateIncrease each year until it meets RateCap or the term ends, recalculating after each
 * step.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class AdjustableRateMortgageGuide : NotificationObject, IGuide
    {
        /// <summary>
        /// loanTerm and armType are in years, and FillDocument multiplies both by 12 to get payment
        /// counts. The defaults are a 30-year term with a 5-year fixed start.
        /// </summary>
        private int loanTerm;
        private double loanAmount;
        private double startingInterestRate;
        private double maxRateIncrease;
        private double rateCap;
        private int armType;
        private DateTime startDate;

        /// <summary>
        /// Scratch document the setters write into; it is null until the first tested setter runs
        /// and again after KillTestDocument.
        /// </summary>
        private TValueDocument testDoc;

        public AdjustableRateMortgageGuide()
        {
            loanTerm = 30;
            loanAmount = 0.0;
            startingInterestRate = 0.0;
            maxRateIncrease = 0.0;
            rateCap = 0.0;
            armType = 5;
            startDate = DateTime.Today;
        }

        /// <summary>
        /// Does nothing for a null document. The undo history is cleared on both exit paths, so the
        /// lines the guide adds are not offered for undo.
        /// </summary>
        public void FillDocument(TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                CustomEventGroup eventGroup = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LoanAndPayments);
                eventGroup.Include = true;

                newDoc.CashFlowMatrix.Label = "New Adjustable Rate Mortgage";
                newDoc.CashFlowMatrix.NominalAnnualRate = startingInterestRate;
                newDoc.CashFlowMatrix.Compounding = TVCompoundPeriod.Monthly;
                newDoc.ComputeSettings.ComputeMethod = TVComputeMethod.Normal;
                newDoc.ComputeSettings.DateCountMethod = TVDateCountMethod.Normal;
                newDoc.ComputeSettings.YearLength = TVYearLength.Y365;
                newDoc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = false;

                //Loan
                CashFlowLine cfl_loan = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl_loan.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
                cfl_loan.Amount = loanAmount;
                cfl_loan.Number = 1;
                cfl_loan.Date = startDate;
                // Prepaid interest is set up whenever the loan line reports default prepaid days
                // above 0; there is no switch for it here, unlike the Canadian guide.
                if (cfl_loan.DefaultPrepaidInterestDays > 0)
                {
                    cfl_loan.SpecialSeriesType = TVSpecialSeriesType.PointsAndFees;
                    cfl_loan.PointsAndFeesSeriesInfo_PrepaidInterestDays = cfl_loan.DefaultPrepaidInterestDays;
                }

                //Payment
                CashFlowLine cfl_pmt = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl_pmt.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
                cfl_pmt.Amount = Global.UNKNOWN;
                cfl_pmt.Number = loanTerm * 12;

                // The first Calculate runs with the payment count spanning the whole term, so the
                // UNKNOWN amount is settled for a full-term loan before the count is cut back to
                // the fixed period.
                newDoc.Calculate();

                // A fixed period as long as the term or longer leaves a plain fixed-rate loan. For
                // example, term 5 and ArmType 5 give one run of 60 payments and no rate changes.
                if (armType >= loanTerm)
                {
                    newDoc.UndoRedoManager.Clear();
                    return;
                }

                cfl_pmt.Number = armType * 12;

                //Rate Changes
                double currentInterestRate = startingInterestRate;
                int remainingTerm = loanTerm - armType;
                // Example with term 30, ArmType 5, start 4, step 1 and cap 7. The first run is cut
                // to 60. The loop adds 5% and then 6%, each with a run first sized to the
                // remaining 300 and 288 and then trimmed to 12. Next, 7% meets the cap, so that
                // run keeps 276. The total is 60+12+12+276 = 360; the runs always add up to the
                // full term.
                while(remainingTerm > 0)
                {
                    currentInterestRate += maxRateIncrease;
                    // A positive step treats RateCap as a ceiling and a negative step as a floor.
                    // With a step of 0, neither clamp applies and every yearly run keeps the
                    // starting rate.
                    if(maxRateIncrease > 0 && currentInterestRate > rateCap)
                        currentInterestRate = rateCap;
                    if (maxRateIncrease < 0 && currentInterestRate < rateCap)
                        currentInterestRate = rateCap;

                    //Rate Change
                    CashFlowLine cfl_rc = newDoc.CashFlowMatrix.CashFlowLines.Add();
                    // The new rate-change line sits right after the previous payment run, so the
                    // line before it supplies its date: it starts where that run ends.
                    var index_pmt = newDoc.CashFlowMatrix.CashFlowLines.IndexOf(cfl_rc) - 1;
                    cfl_rc.Date = newDoc.CashFlowMatrix.CashFlowLines[index_pmt].EndDate;
                    cfl_rc.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.RateChange);
                    cfl_rc.NominalAnnualRate = currentInterestRate;
                    cfl_rc.Number = 1;
                    cfl_rc.EventRateCompounding = TVCompoundPeriod.Monthly;

                    //Payment
                    cfl_pmt = newDoc.CashFlowMatrix.CashFlowLines.Add();
                    cfl_pmt.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
                    cfl_pmt.Amount = Global.UNKNOWN;
                    // As with the first run, Calculate sees payments spanning all remaining years,
                    // so the amount fits the rest of the loan. The count is then trimmed to 12,
                    // unless the rate reached the cap; in that case this run is the last and keeps
                    // its full length.
                    cfl_pmt.Number = remainingTerm * 12;
                    
                    newDoc.Calculate();
                    if (currentInterestRate != rateCap)
                    {
                        cfl_pmt.Number = 12;
                        remainingTerm -= 1;
                    }
                    else
                    {
                        remainingTerm = 0;
                    }
                }

                newDoc.UndoRedoManager.Clear();
            }
        }

        /// <summary>
        /// Writes the current inputs to a newly appended loan line on the test document; any
        /// exception the engine raises while they are assigned reaches the calling setter, which
        /// then rolls back. Each call appends one more line. The three rate inputs are written in
        /// turn to the same NominalAnnualRate, so RateCap is what remains there.
        /// </summary>
        private void PreTestValues()
        {
            if (testDoc == null)
                testDoc = Workspace.SingletonInstance.CreateTValueDocument(false, true, 1L);

            CashFlowLine cfl_loan = testDoc.CashFlowMatrix.CashFlowLines.Add();
            cfl_loan.CustomEvent = testDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
            cfl_loan.Amount = loanAmount;
            cfl_loan.Number = loanTerm;
            cfl_loan.Date = startDate;
            cfl_loan.NominalAnnualRate = startingInterestRate;
            cfl_loan.NominalAnnualRate = maxRateIncrease;
            cfl_loan.NominalAnnualRate = rateCap;

            // No recalc, to avoid conflict between managed/native threads
        }

        /// <summary>
        /// Returns at once when no test document exists; after disposal, the next tested setter
        /// creates a new one.
        /// </summary>
        public void KillTestDocument()
        {
            if (testDoc == null)
                return;

            testDoc.Dispose();
            testDoc = null;
        }

        public int LoanTerm
        {
            get { return loanTerm; }
            set
            {
                // Every setter here follows this order: keep the old value, store the new one,
                // then run PreTestValues. On an exception it logs, restores the old value and
                // rethrows, so PropertyChanged is raised only for accepted values.
                int oldValue = loanTerm;
                loanTerm = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, LoanTerm");
                    Logging.LogException(e, logEntry);

                    loanTerm = oldValue;
                    throw;
                }

                RaisePropertyChanged("LoanTerm");
            }
        }

        public double LoanAmount
        {
            get { return loanAmount; }
            set
            {
                double oldValue = loanAmount;
                loanAmount = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, LoanAmount");
                    Logging.LogException(e, logEntry);

                    loanAmount = oldValue;
                    throw;
                }

                RaisePropertyChanged("LoanAmount");
            }
        }

        public double StartingInterestRate
        {
            get { return startingInterestRate; }
            set
            {
                // Rates are checked before the field changes: 1000 and -1000 pass, while 1000.5
                // throws ArgumentOutOfRangeException with the field and test document untouched.
                // MaxRateIncrease and RateCap apply the same bounds.
                if (value > 1000 || value < -1000)
                {
                    throw new ArgumentOutOfRangeException("Interest rate", "Error: Out of range\nPlease enter an interest rate between -1000% and 1000%");
                }

                double oldValue = startingInterestRate;
                startingInterestRate = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, StartingInterestRate");
                    Logging.LogException(e, logEntry);

                    startingInterestRate = oldValue;
                    throw;
                }

                RaisePropertyChanged("StartingInterestRate");
            }
        }

        public double MaxRateIncrease
        {
            get { return maxRateIncrease; }
            set
            {
                if (value > 1000 || value < -1000)
                {
                    throw new ArgumentOutOfRangeException("Interest rate", "Error: Out of range\nPlease enter an interest rate between -1000% and 1000%");
                }

                double oldValue = maxRateIncrease;
                maxRateIncrease = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, MaxRateIncrease");
                    Logging.LogException(e, logEntry);

                    maxRateIncrease = oldValue;
                    throw;
                }

                RaisePropertyChanged("MaxRateIncrease");
            }
        }

        public double RateCap
        {
            get { return rateCap; }
            set
            {
                if (value > 1000 || value < -1000)
                {
                    throw new ArgumentOutOfRangeException("Interest rate", "Error: Out of range\nPlease enter an interest rate between -1000% and 1000%");
                }

                double oldValue = rateCap;
                rateCap = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, RateCap");
                    Logging.LogException(e, logEntry);

                    rateCap = oldValue;
                    throw;
                }

                RaisePropertyChanged("RateCap");
            }
        }

        public int ArmType
        {
            get{ return armType;}
            set
            {
                int oldValue = armType;
                armType = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, ArmType");
                    Logging.LogException(e, logEntry);

                    armType = oldValue;
                    throw;
                }

                RaisePropertyChanged("ArmType");
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                DateTime oldValue = startDate;
                startDate = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AdjustableRateMortgageGuide.cs, StartDate");
                    Logging.LogException(e, logEntry);

                    startDate = oldValue;
                    throw;
                }

                RaisePropertyChanged("StartDate");
            }
        }
    }
}
