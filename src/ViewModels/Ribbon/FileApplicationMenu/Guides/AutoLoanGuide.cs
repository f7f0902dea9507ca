/*
 * Builds a fixed-rate auto loan into a new document. It uses monthly compounding at InterestRate,
 * one loan line at StartDate, and one payment run of LoanTerm years whose amount Calculate
 * settles. Each bound setter tries its value on a test document created on demand; on failure it
 * rolls back and rethrows, and it notifies only on success. KillTestDocument disposes that test
 * document.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class AutoLoanGuide : NotificationObject,IGuide
    {
        /// <summary>
        /// LoanTerm is in years, and FillDocument turns it into a count of monthly payments.
        /// </summary>
        private int loanTerm;
        private double loanAmount;
        private double interestRate;
        private DateTime startDate;

        /// <summary>
        /// Scratch document created on demand and used only by PreTestValues; KillTestDocument
        /// disposes it and sets it back to null.
        /// </summary>
        private TValueDocument testDoc;

        public AutoLoanGuide()
        {
            loanTerm = 4;
            loanAmount = 0.0;
            interestRate = 0.0;
            startDate = DateTime.Today;
        }

        /// <summary>
        /// A null document is ignored. The document settings are set before any line is added, and
        /// the undo history is cleared last, so the built loan starts with nothing to undo.
        /// </summary>
        public void FillDocument(TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                CustomEventGroup eventGroup = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LoanAndPayments);
                eventGroup.Include = true;

                newDoc.CashFlowMatrix.Label = "New Auto Loan";
                newDoc.CashFlowMatrix.NominalAnnualRate = interestRate;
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

                //Payment
                CashFlowLine cfl_pmt = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl_pmt.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
                // Left as UNKNOWN so the following Calculate settles the payment from the loan
                // amount, the rate and the payment count, which is 48 for the default 4-year term.
                cfl_pmt.Amount = Global.UNKNOWN;
                cfl_pmt.Number = loanTerm * 12;

                newDoc.Calculate();

                newDoc.UndoRedoManager.Clear();
            }
        }

        /// <summary>
        /// Copies the current inputs onto a newly appended loan line of the test document; any
        /// exception from the engine while assigning them reaches the calling setter. Lines
        /// accumulate with each call until KillTestDocument.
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
            cfl_loan.NominalAnnualRate = interestRate;

            // No recalc, to avoid conflict between managed/native threads
        }

        /// <summary>
        /// Returns at once when there is no test document; after disposal, the next setter builds a
        /// fresh one.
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
                // All four setters follow this order: save the old value, store the new one, then
                // test it. On failure each logs, restores the old value and rethrows, so no change
                // notice goes out for a rejected value.
                int oldValue = loanTerm;
                loanTerm = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AutoLoanGuide.cs, LoanTerm");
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
                    var logEntry = string.Format("AutoLoanGuide.cs, LoanAmount");
                    Logging.LogException(e, logEntry);

                    loanAmount = oldValue;
                    throw;
                }

                RaisePropertyChanged("LoanAmount");
            }
        }

        public double InterestRate
        {
            get { return interestRate; }
            set
            {
                // The bound check runs before anything changes: values from -1000 to 1000
                // inclusive are accepted, and anything beyond throws with the field untouched.
                if (value > 1000 || value < -1000)
                {
                    throw new ArgumentOutOfRangeException("Interest rate", "Error: Out of range\nPlease enter an interest rate between -1000% and 1000%");
                }

                double oldValue = interestRate;
                interestRate = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("AutoLoanGuide.cs, InterestRate");
                    Logging.LogException(e, logEntry);

                    interestRate = oldValue;
                    throw;
                }

                RaisePropertyChanged("InterestRate");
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
                    var logEntry = string.Format("AutoLoanGuide.cs, StartDate");
                    Logging.LogException(e, logEntry);

                    startDate = oldValue;
                    throw;
                }

                RaisePropertyChanged("StartDate");
            }
        }
    }
}
