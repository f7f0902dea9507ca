/*
 * Builds a Canadian-style fixed-rate mortgage into a new document, using the engine's Canadian
 * compute method with a semiannual year basis and straight odd days. It adds one loan line and one
 * payment run over LoanTerm years. The loan, rate, term and date setters each try their value on a
 * test document created on demand and roll back on failure. IsPpiActive is stored directly and
 * only decides, in FillDocument, whether prepaid interest is added to the loan line.
 * KillTestDocument disposes the test document.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class CanadianMortgageGuide : NotificationObject, IGuide
    {
        /// <summary>
        /// The term is in years, default 25, which FillDocument turns into 300 monthly payments.
        /// </summary>
        private int loanTerm;
        private double loanAmount;
        private double interestRate;
        private DateTime startDate;
        /// <summary>
        /// Off by default; only FillDocument reads it.
        /// </summary>
        private bool isPpiActive;

        private TValueDocument testDoc;

        public CanadianMortgageGuide()
        {
            loanTerm = 25;
            loanAmount = 0.0;
            interestRate = 0.0;
            startDate = DateTime.Today;
            isPpiActive = false;
        }

        /// <summary>
        /// Ignores a null document. The settings are in place before the lines are added and
        /// Calculate runs, and the undo history is cleared last.
        /// </summary>
        public void FillDocument(TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                CustomEventGroup eventGroup = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LoanAndPayments);
                eventGroup.Include = true;

                newDoc.CashFlowMatrix.Label = "New Canadian Mortgage";
                newDoc.CashFlowMatrix.NominalAnnualRate = interestRate;
                // Compounding is set to monthly, and the semiannual basis is set separately
                // through CanadianYearBasis below; both are in place before Calculate.
                newDoc.CashFlowMatrix.Compounding = TVCompoundPeriod.Monthly;
                newDoc.ComputeSettings.DateCountMethod = TVDateCountMethod.Normal;
                newDoc.ComputeSettings.YearLength = TVYearLength.Y365;
                //Canadian Compute Method...
                newDoc.ComputeSettings.ComputeMethod = TVComputeMethod.Canadian;
                newDoc.ComputeSettings.CanadianYearBasis = TVCanadianYearBasis.CanadianSemiannualBasis;
                newDoc.ComputeSettings.CanadianOddDays = TVCanadianOddDays.OddDayStraight;
                newDoc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = false;

                //Loan
                CashFlowLine cfl_loan = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl_loan.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
                cfl_loan.Amount = loanAmount;
                cfl_loan.Number = 1;
                cfl_loan.Date = startDate;
                // Prepaid interest needs both the switch on and a positive default day count from
                // the loan line. With the switch on and 0 default days, the line stays a plain
                // loan.
                if (isPpiActive)
                {
                    if (cfl_loan.DefaultPrepaidInterestDays > 0)
                    {
                        cfl_loan.SpecialSeriesType = TVSpecialSeriesType.PointsAndFees;
                        cfl_loan.PointsAndFeesSeriesInfo_PrepaidInterestDays = cfl_loan.DefaultPrepaidInterestDays;
                    }
                }

                //Payment
                CashFlowLine cfl_pmt = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl_pmt.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
                // Left as UNKNOWN so Calculate settles the payment over loanTerm*12 payments,
                // which is 300 for the default term.
                cfl_pmt.Amount = Global.UNKNOWN;
                cfl_pmt.Number = loanTerm * 12;

                newDoc.Calculate();

                newDoc.UndoRedoManager.Clear();
            }
        }

        /// <summary>
        /// Copies the inputs onto a newly appended loan line of the test document, so an engine
        /// exception during assignment reaches the setter. Lines pile up across calls until
        /// KillTestDocument. IsPpiActive is not part of this test.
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
        /// Returns at once when there is no test document; afterwards, the next tested setter makes
        /// a new one.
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
                // This pattern is shared by the four tested setters: keep the old value, store the
                // new one, then run PreTestValues. On an exception each logs, restores and
                // rethrows, so a rejected value never raises PropertyChanged.
                int oldValue = loanTerm;
                loanTerm = value;
                try
                {
                    PreTestValues();
                }
                catch (Exception e)
                {
                    var logEntry = string.Format("CanadianMortgageGuide.cs, LoanTerm");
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
                    var logEntry = string.Format("CanadianMortgageGuide.cs, LoanAmount");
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
                // Checked before any state changes: values from -1000 to 1000 inclusive pass, and
                // others throw ArgumentOutOfRangeException.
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
                    var logEntry = string.Format("CanadianMortgageGuide.cs, InterestRate");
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
                    var logEntry = string.Format("CanadianMortgageGuide.cs, StartDate");
                    Logging.LogException(e, logEntry);

                    startDate = oldValue;
                    throw;
                }

                RaisePropertyChanged("StartDate");
            }
        }

        public bool IsPpiActive
        {
            get { return isPpiActive; }
            // Has no test or rollback; a change only affects documents filled afterwards.
            set
            {
                isPpiActive = value;
                RaisePropertyChanged("IsPpiActive");
            }
        }
    }
}
