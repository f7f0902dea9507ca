using System;
using System.Collections.Generic;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>The dated rows of a document's amortization, built from its cash-flow lines.</summary>
    public class AmortizationSchedule
    {
        internal AmortizationSchedule(TValueDocument document)
        {
            throw new NotImplementedException();
        }

        /// <summary>The rows of the last GenerateSchedule (or Calculate), in date order.</summary>
        public IList<AmortizationScheduleRow> Rows { get; private set; }

        /// <summary>Builds the rows from the current lines, calculating first when the matrix changed.</summary>
        public void GenerateSchedule()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>One event of the schedule and the balance after it.</summary>
    public class AmortizationScheduleRow
    {
        public DateTime Date { get; internal set; }
        public string EventName { get; internal set; }
        public double Amount { get; internal set; }
        public double Interest { get; internal set; }
        public double Principal { get; internal set; }
        public double Balance { get; internal set; }
    }
}
