/*
 * Builds a lease in a supplied document: the lease amount at the start date, an optional line for
 * payments made in advance, the remaining monthly payments with an unknown amount, and an optional
 * residual. FillDocument first makes sure the lease event group exists and holds the events it
 * needs, adding any that are missing. It then sets the lines, calculates and sorts. Each property
 * setter stores its value, replays the inputs into a private scratch document via PreTestValues,
 * and on an engine exception restores the old value, logs it and rethrows without a change
 * notification. KillTestDocument disposes the scratch document.
 */
using System;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using Microsoft.Practices.Prism.ViewModel;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class LeaseGuide : NotificationObject, IGuide
    {
        #region Fields
        /// <summary>
        /// Number of payments made up front on the start date; they are subtracted from the regular
        /// payment count.
        /// </summary>
        int advancedPayments;
        /// <summary>
        /// Lease term in years. The default of 3 means 36 monthly payments in total, advances
        /// included.
        /// </summary>
        int term;
        double leaseAmount;
        double residualAmount;
        double interestRate;
        DateTime startDate;
        /// <summary>
        /// Scratch document for input checks; PreTestValues creates it when it is null and
        /// KillTestDocument disposes it and clears the reference.
        /// </summary>
        TValueDocument testDoc;
        #endregion

        #region Constructor
        /// <summary>
        /// The defaults give a three-year lease with two advance payments starting today, with no
        /// amount, residual or rate.
        /// </summary>
        public LeaseGuide()
            : base()
        {
            this.advancedPayments = 2;
            this.term = 3;
            this.leaseAmount = 0.0;
            this.residualAmount = 0.0;
            this.interestRate = 0.0;
            this.startDate = DateTime.Today;
        }
        #endregion

        #region Public Methods
        public void FillDocument(EllaLinSoftware.TValue6Engine.TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                // When the group is absent, one is added and then fetched again by the same
                // predefined name, so the code after this block relies on the added group's name
                // matching that name.
                EllaLinSoftware.TValue6Engine.CustomEventGroup lCEG = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LeasesAndLeasePayments);
                if (lCEG == null)
                {
                    newDoc.CashFlowSettings.CustomEventGroups.Add(new CustomEventGroup(ref newDoc, "Leases and Lease Payments", TVCustomGroupType.LoanPayment, true, true, false));
                    lCEG = newDoc.CashFlowSettings.CustomEventGroups.GetEventGroupByName(PredefinedCustomGroupNames.LeasesAndLeasePayments);
                }

                lCEG.Include = true;
                // A lease event is added only to a group with no positive events, and a payment
                // event only to one with no negative events. A document that already has them
                // gains nothing here.
                if (lCEG.FilteredPositiveCashFlowEvents.Count < 1)
                    lCEG.AddPositiveCashFlowEvent().Name = PredefinedCustomEventNames.Lease;

                if (lCEG.FilteredNegativeCashFlowEvents.Count < 1)
                    lCEG.AddNegativeCashFlowEvent().Name = PredefinedCustomEventNames.LeasePayment;

                // The residual event is added only when a residual is entered and the group has
                // fewer than two negative events, that is, only the payment event.
                if (residualAmount != 0.0)
                    if (lCEG.FilteredNegativeCashFlowEvents.Count < 2)
                        lCEG.AddNegativeCashFlowEvent().Name = PredefinedCustomEventNames.LeaseResidual;

                // Set the label to be "New Lease"
                newDoc.CashFlowMatrix.Label = "New Lease";

                // Set nominal rate
                newDoc.CashFlowMatrix.NominalAnnualRate = this.interestRate;

                newDoc.CashFlowMatrix.Compounding = TVCompoundPeriod.Monthly;
                newDoc.ComputeSettings.ComputeMethod = TVComputeMethod.Normal;
                newDoc.ComputeSettings.DateCountMethod = TVDateCountMethod.Normal;
                newDoc.ComputeSettings.YearLength = TVYearLength.Y365;
                newDoc.CashFlowSettings.IsDefaultSecondEventDateSameAsFirst = false;

                // Add in the lease cash flow
                EllaLinSoftware.TValue6Engine.CashFlowLine cfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                cfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Lease);
                cfl.Amount = this.leaseAmount;
                cfl.Number = 1;
                cfl.Date = this.startDate;

                // With zero advances no advance line is added and every payment falls in the
                // regular series.
                if (this.advancedPayments > 0)
                {
                    EllaLinSoftware.TValue6Engine.CashFlowLine ccfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                    // One line carries all advance payments on the start date; its amount is
                    // advancedPayments times the engine's weighted-unknown marker, so the default
                    // of 2 doubles that marker.
                    ccfl.Amount = this.advancedPayments * Global.WEIGHTEDUNKNOWN;
                    ccfl.Date = this.startDate;
                    ccfl.Number = 1;
                }

                // Add the payment cash flow
                EllaLinSoftware.TValue6Engine.CashFlowLine pcfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                pcfl.Amount = Global.UNKNOWN;
                // The regular payments are what is left of the term after the advances: a term of
                // 3 with 2 advances gives 3 × 12 − 2 = 34.
                pcfl.Number = this.term * 12 - this.advancedPayments;

                // Add the residual cash flow
                if (this.residualAmount != 0.0)
                {
                    EllaLinSoftware.TValue6Engine.CashFlowLine bcfl = newDoc.CashFlowMatrix.CashFlowLines.Add();
                    bcfl.CustomEvent = newDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.LeaseResidual);
                    bcfl.Amount = this.residualAmount;
                    bcfl.Number = 1;
                    // The residual is dated at the end of the regular payment series and then
                    // pushed forward by advancedPayments periods. With 2 advances and 34 payments
                    // it lands 2 periods after the last regular payment.
                    bcfl.Date = pcfl.EndDate;
                    bcfl.AddPeriodsToDate(this.advancedPayments);
                }
                // Calculate the document
                newDoc.Calculate();
                // Sorting runs after Calculate, and the undo list is cleared last so the user
                // cannot undo these setup steps.
                newDoc.CashFlowMatrix.CashFlowLines.SortAll();
                // clear the undo list before presenting it to the user
                newDoc.UndoRedoManager.Clear();
            }

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each call appends one line to the scratch document. With a nonzero term, the line's
        /// event is switched to lease payment and its count is set to term × 12; otherwise it keeps
        /// the lease event and its default count.
        /// </summary>
        private void PreTestValues()
        {
            if (this.testDoc == null)
                this.testDoc = EllaLinSoftware.TValue6Engine.Workspace.SingletonInstance.CreateTValueDocument(false, true, 1);

            // Add in the lease cash flow
            EllaLinSoftware.TValue6Engine.CashFlowLine cfl = testDoc.CashFlowMatrix.CashFlowLines.Add();
            cfl.CustomEvent = testDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.Lease);
            cfl.Amount = this.leaseAmount;
            cfl.Amount = this.residualAmount;
            if (this.term != 0)
            {
                cfl.CustomEvent = testDoc.CashFlowSettings.CustomEvents.GetEventByName(PredefinedCustomEventNames.LeasePayment);
                cfl.Number = this.term * 12;
            }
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
        public int AdvancedPayments
        {
            get
            {
                return this.advancedPayments;
            }
            set
            {
                // The value is stored before the check because PreTestValues reads the fields. A
                // failed check restores the old value, logs the error and rethrows, so
                // AdvancedPayments is announced only after success.
                int oldValue = advancedPayments;
                this.advancedPayments = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("LeaseGuide.cs, AdvancedPayments");
                    Logging.LogException(ex, message);
                    this.advancedPayments = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("AdvancedPayments");
            }
        }

        public int Term
        {
            get
            {
                return this.term;
            }
            set
            {
                int oldValue = term;
                // Same pattern as the other setters. A term of zero skips the payment branch in
                // PreTestValues rather than setting a count of zero.
                this.term = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("LeaseGuide.cs, Term");
                    Logging.LogException(ex, message);
                    this.term = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("Term");
            }
        }

        //this could end up error triggering later on if forms validation is enabled!
        public double LeaseAmount
        {
            get
            {
                return this.leaseAmount;
            }
            set
            {
                double oldValue = leaseAmount;
                this.leaseAmount = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("LeaseGuide.cs, LeaseAmount");
                    Logging.LogException(ex, message);
                    this.leaseAmount = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("LeaseAmount");
            }
        }

        //this could end up error triggering later on if forms validation is enabled!
        public double ResidualAmount
        {
            get
            {
                return this.residualAmount;
            }
            set
            {
                double oldValue = residualAmount;
                this.residualAmount = value;
                try
                {
                    this.PreTestValues();
                }
                catch (Exception ex)
                {
                    string message = string.Format("LeaseGuide.cs, ResidualAmount");
                    Logging.LogException(ex, message);
                    this.residualAmount = oldValue;
                    throw;
                }

                this.RaisePropertyChanged("ResidualAmount");
            }
        }
        //this could end up error triggering later on if forms validation is enabled!
        public double InterestRate
        {
            get
            {
                return this.interestRate;
            }
            set
            {
                // Rates outside -1000 to 1000 throw before anything changes; the bounds themselves
                // are accepted.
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
                    string message = string.Format("LeaseGuide.cs, InterestRate");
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
                    string message = string.Format("LeaseGuide.cs, StartDate");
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
