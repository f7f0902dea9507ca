/*
 * Builds a commercial loan in a supplied document, with daily compounding on a 360-day year and an
 * optional balloon, from term, balloon term, amount, rate and start date. The setters store a
 * value, replay the inputs into a private scratch document via PreTestValues, and on an engine
 * exception restore the old value, log it and rethrow before any change notification. FillDocument
 * reads the same fields to build the real document and calculates twice when a balloon is wanted.
 * KillTestDocument releases the scratch document.
 */
using System;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Microsoft.Practices.Prism.ViewModel;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class CommercialLoanGuide : NotificationObject, IGuide
    {
        #region Fields
        int loanTerm;
        /// <summary>
        /// Both terms are in years. A balloonTerm of zero or less means no balloon, in FillDocument
        /// and PreTestValues alike.
        /// </summary>
        int balloonTerm { get; set; }
        double loanAmount { get; set; }
        double interestRate { get; set; }
        DateTime startDate { get; set; }
        /// <summary>
        /// Scratch document for input checks; it is created lazily by PreTestValues and disposed
        /// and cleared by KillTestDocument.
        /// </summary>
        EllaLinSoftware.TValue6Engine.TValueDocument testDoc;
        #endregion

        #region Constructor
        /// <summary>
        /// The defaults give a 30-year amortization with a 5-year balloon, starting today, with
        /// zero amount and zero rate.
        /// </summary>
        public CommercialLoanGuide()
            : base()
        {
            this.loanTerm = 30;
            this.balloonTerm = 5;
            this.loanAmount = 0.0;
            this.interestRate = 0.0;
            this.startDate = DateTime.Today;
        }
        #endregion

        #region Public Methods
        public void FillDocument(EllaLinSoftware.TValue6Engine.TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                // Show Loans and Loan Payments in the first event group
                EllaLinSoftware.TValue6Engine.CustomEventGroup eventGroup = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LoanAndPayments);
                // eventGroup comes straight from the name lookup with no null check, so the document
                // must already hold this group.
                eventGroup.Include = true;

                // Set the label to be "New Commercial Loan"
                newDoc.CashFlowMatrix.Label = "New Commercial Loan";

                // Set nominal rate
                newDoc.CashFlowMatrix.NominalAnnualRate = this.interestRate;
                
                // Yield rate = (1 + nominal rate/r)^(r)) - 1
                // Interest will be calculated and applied daily.
                newDoc.CashFlowMatrix.Compounding = TVCompoundPeriod.ExactDays;
                // Compute method, date counting and the 360-day year are forced here regardless of
                // the document's prior settings.
                newDoc.ComputeSettings.ComputeMethod = TVComputeMethod.Normal;
                newDoc.ComputeSettings.DateCountMethod = TVDateCountMethod.Normal;
                newDoc.ComputeSettings.YearLength = TVYearLength.Y360;
                newDoc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = false;

                // Add in the loan cash flow
                EllaLinSoftware.TValue6Engine.CashFlowLine cfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Loan);
                cfl.Amount = this.loanAmount;
                cfl.Number = 1;
                cfl.Date = this.startDate;
                cfl.Period = TVEventPeriod.Monthly;

                // Add the payment cash flow
                EllaLinSoftware.TValue6Engine.CashFlowLine pcfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                pcfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Payment);
                pcfl.Amount = Global.UNKNOWN;
                // With the default 30-year term this is 360 payments, and the first Calculate
                // solves the level payment that amortizes the loan over that whole span.
                pcfl.Number = this.loanTerm * 12;

                // Calculate the document
                newDoc.Calculate();

                // if there's a balloon term specified, add the balloon
                if (balloonTerm > 0)
                {
                    // Set the payment number to the balloon term in months
                    pcfl.Number = this.balloonTerm * 12;

                    EllaLinSoftware.TValue6Engine.CashFlowLine bcfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                    // The balloon line uses the event with ID 2. Its amount is left unknown and it
                    // is dated at the end of the shortened payment series, so the second Calculate
                    // solves the balloon amount.
                    bcfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByID(2);
                    bcfl.Amount = Global.UNKNOWN;
                    bcfl.Number = 1;
                    bcfl.Date = pcfl.EndDate;
                    // Now Calculate the document
                    newDoc.Calculate();
                }
                // clear the undo list before presenting it to the user
                newDoc.UndoRedoManager.Clear();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each call appends one loan line to the scratch document. Its count is the balloon term
        /// when one is set and the loan term otherwise, both as stored in years.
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
            if (balloonTerm > 0)
                cfl.Number = this.balloonTerm;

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
        //this could end up error triggering later on if forms validation is enabled!
        public int LoanTerm
        {
            get
            {
                return this.loanTerm;
            }
            set
            {
                // The value is stored first because PreTestValues reads the fields. If the check
                // throws, the old value comes back, the error is logged and rethrown, and LoanTerm
                // is not announced as changed.
                int oldValue = loanTerm;
                this.loanTerm = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("CommercialLoanGuide.cs, LoanTerm");
                    Logging.LogException(ex, message);
                    this.loanTerm = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("LoanTerm");
            }
        }
        
        public int BalloonTerm
        {
            get
            {
                return this.balloonTerm;
            }
            set
            {
                // Same store, check and roll-back steps as the other setters; setting zero here
                // turns the balloon off for the next FillDocument.
                int oldValue = balloonTerm;
                this.balloonTerm = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("CommercialLoanGuide.cs, BalloonTerm");
                    Logging.LogException(ex, message);
                    this.balloonTerm = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("BalloonTerm");
            }
        }

        //this could end up error triggering later on if forms validation is enabled!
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
                    string message = string.Format("CommercialLoanGuide.cs, LoanAmount");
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
                // Values above 1000 or below -1000 are rejected before the field or the scratch
                // document is touched; the bounds themselves pass.
                if (value > 1000 || value < -1000)
                {
                    throw new ArgumentOutOfRangeException("Interest rate", "Error: Out of range\nPlease enter an interest rate between -1000% and 1000%");
                }

                // Reaching this point means the range check passed; only an engine exception from
                // PreTestValues can still reverse the change.
                double oldValue = interestRate;
                this.interestRate = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("CommercialLoanGuide.cs, InterestRate");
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
                    string message = string.Format("CommercialLoanGuide.cs, StartDate");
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
