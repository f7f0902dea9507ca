namespace EllaLinSoftware.TValue6Engine.Enums
{
    /// <summary>How often interest compounds. None is simple interest; ExactDays compounds daily.</summary>
    public enum TVCompoundPeriod { None, ExactDays, Weekly, BiWeekly, Monthly, Quarterly, SemiAnnual, Annual }

    /// <summary>The interval between the events of a series.</summary>
    public enum TVEventPeriod { Weekly, BiWeekly, Monthly, Quarterly, SemiAnnual, Annual }

    public enum TVComputeMethod { Normal, Canadian }

    public enum TVDateCountMethod { Normal }

    public enum TVYearLength { Y365, Y360 }

    public enum TVCanadianYearBasis { CanadianSemiannualBasis }

    public enum TVCanadianOddDays { OddDayStraight }

    public enum TVSpecialSeriesType { Normal, PointsAndFees }

    public enum TVCustomGroupType { LoanPayment, DepositWithdrawal }

    /// <summary>Which cash-flow settings SaveSettingsAsDefault writes: the tags only, or the groups and events as well.</summary>
    public enum CashFlowSettingsSave { Tags, All }

    /// <summary>Whether an event adds to the balance, takes from it, or is a special event such as a rate change.</summary>
    public enum CustomEventBaseType { Positive, Negative, Special }

    public enum ReportRenderMode { Print, PrintPreview }

    public enum ReportExportType { PDF }
}
