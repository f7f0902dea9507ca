/*
 * Holds the engine's shared constants in static classes: two sentinel values for unknown amounts,
 * a limit on event groups, three licence-status properties, the predefined group and event names,
 * and the string keys of the cash-flow, compute and amortization settings. Every member is a
 * compile-time constant except the three licence properties. C# copies const values into the code
 * that uses them when that code is built, so a changed value reaches other assemblies only after
 * they are rebuilt.
 */
namespace EllaLinSoftware.TValue6Engine.Constants
{
    public static class Global
    {
        /// <summary>Marks the amount that Calculate solves for.</summary>
        public const double UNKNOWN = TVConstants.Global.UNKNOWN;
        /// <summary>A whole multiple k of this ties an amount to k times the unknown.</summary>
        public const double WEIGHTEDUNKNOWN = TVConstants.Global.WEIGHTEDUNKNOWN;
        /// <summary>The most user event groups, group 0 not counted.</summary>
        public const int MAX_CUST_EVT_GROUPS = 10;

        /// <summary>
        /// Each of these three properties asks Licence on every read and stores nothing here, so
        /// they always show Licence's current answer.
        /// </summary>
        public static string ActivationStatus { get { return Licence.ActivationStatus; } }
        public static string SerialNumber { get { return Licence.SerialNumber; } }
        public static string Expiration { get { return Licence.Expiration; } }
    }

    /// <summary>
    /// These are the values behind the outer Global sentinels, so the two names for each sentinel
    /// cannot drift apart.
    /// </summary>
    public static class TVConstants
    {
        public static class Global
        {
            /// <summary>
            /// Editing this value also changes Global.UNKNOWN, which is defined from it.
            /// </summary>
            public const double UNKNOWN = -9.0e+300;
            /// <summary>
            /// Worked weighting: 3 * WEIGHTEDUNKNOWN is -3.0e+290, which ties an amount to three
            /// times the unknown.
            /// </summary>
            public const double WEIGHTEDUNKNOWN = -1.0e+290;
        }
    }

    /// <summary>
    /// These values are display text with spaces and capitals, not identifiers, so they are
    /// compared as whole exact strings.
    /// </summary>
    public static class PredefinedCustomGroupNames
    {
        public const string LoanAndPayments = "Loans and Loan Payments";
        public const string LeasesAndLeasePayments = "Leases and Lease Payments";
    }

    /// <summary>
    /// Rate Change has a space in its text although its member name does not; use the constant
    /// rather than retyping the string.
    /// </summary>
    public static class PredefinedCustomEventNames
    {
        public const string Loan = "Loan";
        public const string Payment = "Payment";
        public const string RateChange = "Rate Change";
        public const string Lease = "Lease";
        public const string LeasePayment = "Lease Payment";
        public const string LeaseResidual = "Lease Residual";
    }

    /// <summary>
    /// Each tag's value is exactly its member name, but the string is the key: renaming a member
    /// leaves the key unchanged, while editing a string changes it.
    /// </summary>
    public static class CashFlowSettingTags
    {
        public const string DefaultEvent = "DefaultEvent";
        public const string DefaultCompoundPeriod = "DefaultCompoundPeriod";
        public const string IsDefaultSecondEventDateSameAsFirst = "IsDefaultSecondEventDateSameAsFirst";
        public const string IsSeriesInfoAlwaysVisible = "IsSeriesInfoAlwaysVisible";
    }

    /// <summary>
    /// These are plain keys with no order or grouping; nothing here ties a tag to the values it may
    /// take.
    /// </summary>
    public static class ComputeSettingTags
    {
        public const string IsWholeDollarOnly = "IsWholeDollarOnly";
        public const string CanadianYearBasis = "CanadianYearBasis";
        public const string CanadianOddDays = "CanadianOddDays";
        public const string RoundingSpecificLineSeriesLocation = "RoundingSpecificLineSeriesLocation";
        public const string YearLength = "YearLength";
        public const string RoundingSpecificLine = "RoundingSpecificLine";
        public const string ComputeMethod = "ComputeMethod";
        public const string RoundingAdjustmentType = "RoundingAdjustmentType";
        public const string DateCountMethod = "DateCountMethod";
    }

    /// <summary>
    /// ThemeTValue5 and ThemeTValue6 sit in the same flat list as ThemeType and CurrentTheme;
    /// nothing here marks which tag a theme name belongs to.
    /// </summary>
    public static class AmortizationSettingTags
    {
        public const string ThemeType = "ThemeType";
        public const string IncludeDailyRate = "IncludeDailyRate";
        public const string IncludePeriodicRate = "IncludePeriodicRate";
        public const string IncludeGrandTotals = "IncludeGrandTotals";
        public const string CombineUserColumns = "CombineUserColumns";
        public const string IncludeLabel = "IncludeLabel";
        public const string FooterTemplateA = "FooterTemplateA";
        public const string FooterTemplateB = "FooterTemplateB";
        public const string IncludeTime = "IncludeTime";
        public const string IncludeNominalRate = "IncludeNominalRate";
        public const string IncludeCompoundPeriod = "IncludeCompoundPeriod";
        public const string IncludeEffectiveRate = "IncludeEffectiveRate";
        public const string IncludeDate = "IncludeDate";
        public const string IncludeMemo = "IncludeMemo";
        public const string HeaderTemplateA = "HeaderTemplateA";
        public const string HeaderTemplateB = "HeaderTemplateB";
        public const string ReportItems = "ReportItems";
        public const string FiscalYearendMonth = "FiscalYearendMonth";
        public const string IncludeQuarterlyTotals = "IncludeQuarterlyTotals";
        public const string IncludeMonthlyTotals = "IncludeMonthlyTotals";
        public const string ThemeTValue6 = "ThemeTValue6";
        public const string CurrentTheme = "CurrentTheme";
        public const string IncludeAnnualTotals = "IncludeAnnualTotals";
        public const string ThemeTValue5 = "ThemeTValue5";
        public const string IsTotalsOnly = "IsTotalsOnly";
        public const string IncludeRateChanges = "IncludeRateChanges";
    }
}
