using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>The dated rows of a document's amortization, built from its cash-flow lines.</summary>
    public class AmortizationSchedule : INotifyPropertyChanged
    {
        private IList<AmortizationScheduleRow> rows = new List<AmortizationScheduleRow>();

        internal AmortizationSchedule(TValueDocument document)
        {
            Document = document;
        }

        internal TValueDocument Document { get; private set; }

        /// <summary>The rows of the last GenerateSchedule (or Calculate), in date order.</summary>
        public IList<AmortizationScheduleRow> Rows
        {
            get { return rows; }
            internal set
            {
                rows = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Rows"));
            }
        }

        /// <summary>Builds the rows from the current lines, calculating first when the matrix changed.</summary>
        public void GenerateSchedule()
        {
            if (Document.CashFlowMatrix.IsDirty)
                Document.Calculate();
            else
                Calculation.BuildSchedule(Document);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>One event of the schedule and the balance after it.</summary>
    public class AmortizationScheduleRow
    {
        public DateTime Date { get; internal set; }
        /// <summary>The event's name; "Prepaid Interest" for the interest paid in advance on a points-and-fees loan.</summary>
        public string EventName { get; internal set; }
        /// <summary>The amount of the event (0 for a rate change); the last payment includes the rounding adjustment.</summary>
        public double Amount { get; internal set; }
        /// <summary>The interest that accrued since the row before.</summary>
        public double Interest { get; internal set; }
        /// <summary>On a payment: the part of it that reduced the principal (negative when it did not cover the interest); else 0.</summary>
        public double Principal { get; internal set; }
        public double Balance { get; internal set; }
    }
}
