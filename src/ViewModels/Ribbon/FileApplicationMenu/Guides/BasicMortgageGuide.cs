/*
 * Turns four inputs (term in years, loan amount, nominal annual rate and start date) into a
 * fixed-rate mortgage cash flow in a supplied document. Each property setter first stores the new
 * value and then replays the inputs into a private scratch document through PreTestValues, so the
 * engine checks a value before the UI is told it changed. If the check throws, the setter rolls
 * the value back and rethrows to the binding. FillDocument builds the real document from the same
 * fields, and KillTestDocument releases the scratch document when the guide is done.
 */
using System;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Microsoft.Practices.Prism.ViewModel;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class BasicMortgageGuide : NotificationObject, IGuide
    {
        #region Fields
        /// <summary>
        /// Term in years; FillDocument multiplies it by 12 to get the monthly payment count.
        /// </summary>
        int loanTerm;
        double loanAmount;
        double interestRate;
        DateTime startDate;
        /// <summary>
        /// Scratch document used only for input checks. PreTestValues creates it on first use, and
        /// KillTestDocument releases it so that the next setter call starts a fresh one.
        /// </summary>
        EllaLinSoftware.TValue6Engine.TValueDocument testDoc;

        #endregion

        #region Constructor
        /// <summary>
        /// The defaults give a 30-year loan starting today, with zero amount and zero rate.
        /// </summary>
        public BasicMortgageGuide()
            : base()
        {
            this.loanTerm = 30;
            this.loanAmount = 0.0;
            this.interestRate = 0.0;
            this.startDate = DateTime.Today;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A null document is ignored. Otherwise the settings are fixed first, then one loan line
        /// and one payment line are added, and Calculate solves the unknown payment from them.
        /// </summary>
        public void FillDocument(EllaLinSoftware.TValue6Engine.TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                // Show Loans and Loan Payments in the first event group
                EllaLinSoftware.TValue6Engine.CustomEventGroup eventGroup = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LoanAndPayments);
                eventGroup.Include = true;

                // Set the label to be "New Fixed Rate Mortgage"
                newDoc.CashFlowMatrix.Label = "New Fixed Rate Mortgage";

                // Set nominal rate
                newDoc.CashFlowMatrix.NominalAnnualRate = this.interestRate;
                // Monthly compounding, a 365-day year, and normal compute and date counting are
                // set here whatever the document held before.
                newDoc.CashFlowMatrix.Compounding = TVCompoundPeriod.Monthly;
                newDoc.ComputeSettings.ComputeMethod = TVComputeMethod.Normal;
                newDoc.ComputeSettings.DateCountMethod = TVDateCountMethod.Normal;
                newDoc.ComputeSettings.YearLength = TVYearLength.Y365;
                newDoc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = false;//TV6-2347

                // Add in the loan cash flow
                EllaLinSoftware.TValue6Engine.CashFlowLine cfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
                cfl.Amount = this.loanAmount;
                cfl.Number = 1;
                cfl.Date = this.startDate;
                //TV6-2102 if points entered; set special stuff
                if (cfl.DefaultPrepaidInterestDays > 0)
                {
                    cfl.SpecialSeriesType = TVSpecialSeriesType.PointsAndFees;
                    cfl.PointsAndFeesSeriesInfo_PrepaidInterestDays = cfl.DefaultPrepaidInterestDays;
                }

                // Add the payment cash flow
                EllaLinSoftware.TValue6Engine.CashFlowLine pcfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                pcfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
                // Leaving the amount unknown is what makes Calculate solve for the level payment;
                // with the default term of 30 this line holds 360 monthly payments.
                pcfl.Amount = Global.UNKNOWN;
                pcfl.Number = this.loanTerm * 12;
                
                // Calculate the document
                newDoc.Calculate();

                // clear the undo list before presenting it to the user
                newDoc.UndoRedoManager.Clear();
            }

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each call appends another loan line to the scratch document, so lines build up across
        /// setter calls until KillTestDocument disposes it. Any exception the engine throws in here
        /// is what the setters treat as a rejected value.
        /// </summary>
        private void PreTestValues()
        {
            if (this.testDoc == null)
                this.testDoc = EllaLinSoftware.TValue6Engine.Workspace.SingletonInstance.CreateTValueDocument(false, true, 1);

            // Add in the loan cash flow
            EllaLinSoftware.TValue6Engine.CashFlowLine cfl = testDoc.CashFlowMatrix.CashFlowLines.Add();
            cfl.CustomEvent = testDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
            cfl.Amount = this.loanAmount;
            cfl.Number = this.loanTerm;
            cfl.Date = this.startDate;
            cfl.NominalAnnualRate = this.interestRate;
        }
        #endregion

        #region Public Methods
        public void KillTestDocument()
        {
            if (this.testDoc != null)
            {
                this.testDoc.Dispose();
                this.testDoc = null;
            }
        }
        #endregion

        #region Properties
        public int LoanTerm
        {
            get
            {
                return this.loanTerm;
            }
            set
            {
                // The value is stored before the check because PreTestValues reads the fields. On
                // failure the old value is restored, the error is logged and rethrown, and no
                // change notification is raised.
                int oldValue = loanTerm;
                this.loanTerm = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("BasicMortgageGuide.cs, LoanTerm");
                    Logging.LogException(ex, message);
                    this.loanTerm = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("LoanTerm");
            }
        }

        public double LoanAmount
        {
            get
            {
                return this.loanAmount;
            }
            set
            {
                double oldValue = loanAmount;
                this.loanAmount = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("BasicMortgageGuide.cs, LoanAmount");
                    Logging.LogException(ex, message);
                    this.loanAmount = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("LoanAmount");
            }
        }

        public double InterestRate
        {
            get
            {
                return this.interestRate;
            }
            set
            {
                // The range is checked before any field changes, so 1000.5 leaves interestRate
                // untouched; the bounds 1000 and -1000 themselves are accepted.
                if (value > 1000 || value < -1000)
                {
                    throw new ArgumentOutOfRangeException("Interest rate", "Error: Out of range\nPlease enter an interest rate between -1000% and 1000%");
                }

                double oldValue = interestRate;
                this.interestRate = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("BasicMortgageGuide.cs, InterestRate");
                    Logging.LogException(ex, message);
                    this.interestRate = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("InterestRate");
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                DateTime oldValue = startDate;
                this.startDate = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("BasicMortgageGuide.cs, StartDate");
                    Logging.LogException(ex, message);
                    this.startDate = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("StartDate");
            }
        }

        #endregion
    }
}
