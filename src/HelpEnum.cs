/*
 * Declares the integer help IDs for ribbon commands, cash-flow grid fields, amortization options,
 * dialogs and error messages. Many members are an offset from an earlier anchor member, so
 * changing an anchor moves every member derived from it. The values fall into bands: 0x18000s,
 * 0x20100s, 0x30000s, 0x60000 plus an error number, and decimal dialog IDs. In several places the
 * offsets skip values that a neighbouring literal member already holds.
 */
namespace TValueApp.Desktop
{
    public enum HelpEnum
    {
        HID_VIEW_CONTEXTSENSITIVEHELP = 0x1800B,
        HID_VIEW_SELECTCASHFLOWTAB = 0x1802D,
        HID_VIEW_SELECTAMORTTAB = 0x1802E,
        HID_RIBBON_HOME_CUTCOPYPASTE = 0x20113,
        HID_RIBBON_HOME_INSERTLINE = 0x18005,
        HID_RIBBON_HOME_DELETELINE = 0x18006,
        HID_RIBBON_HOME_EXPAND = 0x18007,
        /// <summary>
        /// From EXPAND (0x18007), COMPRESS is 0x18008 and SORTBYSTARTDATE is 0x18009. Offsets 3 and
        /// 4 are skipped because they would equal SELECTALL (0x1800A) and CONTEXTSENSITIVEHELP
        /// (0x1800B). Two names sharing a value could not both be switch cases, and ToString could
        /// not tell them apart.
        /// </summary>
        HID_RIBBON_HOME_COMPRESS = HID_RIBBON_HOME_EXPAND + 1,
        HID_RIBBON_HOME_SORTBYSTARTDATE = HID_RIBBON_HOME_EXPAND + 2,
        /// <summary>
        /// EXPAND + 8 is 0x1800F. RESTOREUNKNOWNS is written as the literal 0x18010, which equals
        /// EXPAND + 9, so the derived chain continues at + 10 with BALANCE (0x18011).
        /// </summary>
        HID_RIBBON_HOME_CALCULATEUNKNOWS = HID_RIBBON_HOME_EXPAND + 8,
        HID_RIBBON_HOME_SOLVEUNKNOWS = 0x30001,
        HID_RIBBON_HOME_RESTOREUNKNOWNS = 0x18010,
        HID_RIBBON_HOME_BALANCE = HID_RIBBON_HOME_EXPAND + 10,
        HID_RIBBON_HOME_TOTALS = HID_RIBBON_HOME_EXPAND + 11,
        HID_RIBBON_HOME_ROUNDING = HID_RIBBON_HOME_EXPAND + 12,
        /// <summary>
        /// 0x2011C comes directly after the last special-series ID, PRINCIPAL_FIRST (AMOUNT_STEP +
        /// 7 = 0x2011B).
        /// </summary>
        HID_RIBBON_HOME_NORMAL = 0x2011C,
        HID_RIBBON_HOME_POINTSANDFEES = HID_RIBBON_HOME_EXPAND + 13,
        HID_RIBBON_HOME_SPECIALSERIES = HID_RIBBON_HOME_EXPAND + 14,
        /// <summary>
        /// The special-series IDs run from 0x20114 to 0x2011B, directly after CUTCOPYPASTE
        /// (0x20113). A new member at AMOUNT_STEP + 8 would collide with NORMAL.
        /// </summary>
        HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP = 0x20114,
        HID_RIBBON_HOME_SPECIALSERIES_PERCENT_STEP = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 1,
        HID_RIBBON_HOME_SPECIALSERIES_INTEREST_ONLY = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 2,
        HID_RIBBON_HOME_SPECIALSERIES_FIXED_PRINCIPAL = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 3,
        HID_RIBBON_HOME_SPECIALSERIES_SKIP_PAYMENT = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 4,
        HID_RIBBON_HOME_SPECIALSERIES_MONTHLY_SKIP = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 5,
        HID_RIBBON_HOME_SPECIALSERIES_EXISTING_FIXED = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 6,
        HID_RIBBON_HOME_SPECIALSERIES_PRINCIPAL_FIRST = HID_RIBBON_HOME_SPECIALSERIES_AMOUNT_STEP + 7,
        HID_RIBBON_CONFIG_COMPUTE_SETUP = 0x30004,
        HID_RIBBON_AMORT_OPTIONS = 0x18060,
        HID_RIBBON_AMORT_FORMAT = 0x30005,
        /// <summary>
        /// FORMAT + 3 is 0x30008. Offset 1 (0x30006) belongs to PASTINGFROMEXCEL and offset 2
        /// (0x30007) to AMORT_FORMAT_LAYOUT.
        /// </summary>
        HID_RIBBON_AMORT_REPORT_RANGE = HID_RIBBON_AMORT_FORMAT + 3,
        HID_CASHFLOW_ADDLINE = 0x18004,
        HID_CASHFLOW_SELECTALL = 0x1800A,
        HID_CASHFLOW_LABEL = 0x18058,
        /// <summary>
        /// LABEL is 0x18058 (98392), so these field IDs run from 0x18059 to 0x1805F and stop just
        /// below AMORT_OPTIONS at 0x18060.
        /// </summary>
        HID_CASHFLOW_COMPOUNDING = HID_CASHFLOW_LABEL + 1,
        HID_CASHFLOW_NOMINALANNUALRATE = HID_CASHFLOW_LABEL + 2,
        HID_CASHFLOW_EVENT = HID_CASHFLOW_LABEL + 3,
        HID_CASHFLOW_DATE = HID_CASHFLOW_LABEL + 4,
        HID_CASHFLOW_AMOUNT = HID_CASHFLOW_LABEL + 5,
        HID_CASHFLOW_NUMBER = HID_CASHFLOW_LABEL + 6,
        HID_CASHFLOW_PERIOD = HID_CASHFLOW_LABEL + 7,
        HID_CASHFLOW_MEMO = 0x30000,
        HID_CASHFLOW_ENDDATE = 0x30002,
        HID_CASHFLOW_LOCKDATE = 0x30003,
        HID_CASHFLOW_PASTINGFROMEXCEL = 0x30006,
        /// <summary>
        /// PASTINGFROMEXCEL + 3 is 0x30009, one past REPORT_RANGE (0x30008).
        /// </summary>
        HID_CASHFLOW_ABOUTINTERESTRATES = HID_CASHFLOW_PASTINGFROMEXCEL + 3,
        HID_FILE_EXPORTSCHEDULE = 0x18055,
        /// <summary>
        /// EXPORTSCHEDULE + 1 and + 2 give 0x18056 and 0x18057, the last values before
        /// CASHFLOW_LABEL at 0x18058.
        /// </summary>
        HID_HELP_WHATSNEWINTVALUE6 = HID_FILE_EXPORTSCHEDULE + 1,
        HID_HELP_NOERRORMESSAGEHELP = HID_FILE_EXPORTSCHEDULE + 2,
        HID_AMORT_FORMAT_HEADERFOOTER = HID_RIBBON_AMORT_OPTIONS + 1, //98401
        HID_AMORT_FORMAT_FONTS = HID_RIBBON_AMORT_OPTIONS + 2, //98402
        HID_AMORT_FORMAT_LAYOUT = HID_RIBBON_AMORT_FORMAT + 2,
        HID_AMORT_TOTALS_BUTTON = HID_RIBBON_AMORT_OPTIONS + 3,
        HID_AMORT_SENTTOEXCEL_BUTTON = HID_RIBBON_AMORT_OPTIONS + 4, //98404
        HID_AMORT_SENTTOWORD_BUTTON = HID_RIBBON_AMORT_OPTIONS + 5, //98405
        HID_COMPUTE_AMORTIZATIONSCHEDULE = HID_RIBBON_AMORT_OPTIONS + 6,
        HID_COMPUTE_AMORT_SCHEDULE = HID_RIBBON_AMORT_OPTIONS + 7,
        HID_CASHFLOW_HELPBOX = HID_RIBBON_AMORT_OPTIONS + 8, //98408
        /// <summary>
        /// Unlike its neighbours, this anchor is a decimal literal. 98417 is 0x18071, so the
        /// members derived from it run from 98417 to 98423.
        /// </summary>
        HID_ABOUT_TECHSUPPORT = 98417,
        HID_ABOUT_LICENSEPOLICY = HID_ABOUT_TECHSUPPORT + 1,
        HID_ABOUT_OTHERPRODUCTS = HID_ABOUT_TECHSUPPORT + 2,
        HID_CASHFLOW_RATECHANGE = HID_ABOUT_TECHSUPPORT + 3, //98420
        HID_COMPUTE_EVENTNOTE = HID_ABOUT_TECHSUPPORT + 4,
        HID_EXTRA_SELECTMYTVALUETAB = HID_ABOUT_TECHSUPPORT + 5,
        HID_SELECTMYTVALUETAB = HID_ABOUT_TECHSUPPORT + 6,
        
       
        // Help IDs for the error messages
        HID_APPERROR_61 = 0x60000 + 61,
        /// <summary>
        /// Each error ID is 0x60000 (393216) plus the error number in its name. For example,
        /// HID_APPERROR_100 is 393316 and HID_APPERROR_2106 is 395322.
        /// </summary>
        HID_APPERROR_100 = 0x60000 + 100,
        HID_APPERROR_101 = 0x60000 + 101,
        HID_APPERROR_103 = 0x60000 + 103,
        HID_APPERROR_104 = 0x60000 + 104,
        HID_APPERROR_111 = 0x60000 + 111,
        HID_APPERROR_161 = 0x60000 + 161,
        HID_APPERROR_164 = 0x60000 + 164,
        HID_APPERROR_2001 = 0x60000 + 2001,
        HID_APPERROR_2101 = 0x60000 + 2101,
        HID_APPERROR_2102 = 0x60000 + 2102,
        HID_APPERROR_2103 = 0x60000 + 2103,
        HID_APPERROR_2104 = 0x60000 + 2104,
        HID_APPERROR_2105 = 0x60000 + 2105,
        HID_APPERROR_2106 = 0x60000 + 2106,

        /// <summary>
        /// Dialog IDs are decimal literals from 131172 to 131346 (0x20064 to 0x20112), which keeps
        /// them all below CUTCOPYPASTE at 0x20113.
        /// </summary>
        HIDD_ABOUTBOX = 131172,
        HIDD_EventNamesPage = 131179,
        HIDD_DIALOG1 = 131249,
        HIDD_CashFlow = 131251,
        HIDD_Blank = 131252,
        HIDD_Blank2 = 131253,
        HIDD_InterestRate = 131254,
        HIDD_Rounding = 131256,
        HIDD_SpecificLine = 131261,
        HIDD_ReportPage = 131263,
        HIDD_ComputePage = 131264,
        HIDD_OptionsDialog = 131266,
        HIDD_InputPage = 131267,
        HIDD_SpecialSeriesDialog = 131273,
        HIDD_SSNormalPage = 131274,
        HIDD_SSInterestOnlyPage = 131275,
        HIDD_SSFixedPrincipalPage = 131276,
        HIDD_SSAmountStepPage = 131277,
        HIDD_SSPercentStepPage = 131278,
        HIDD_SSExistingFixedPage = 131279,
        HIDD_SSSkipPaymentPage = 131280,
        HIDD_SSPrincipalOnlyPage = 131281,
        HIDD_SSMonthlySkipPage = 131282,
        HIDD_labelDialog = 131283,
        HIDD_RateChangeEvent = 131286,
        HIDD_PointsAndFeesDialog = 131287,
        HIDD_CFMStateString = 131288,
        HIDD_IncludeUserNameColumnsDialog = 131290,
        HIDD_IncludeUserNameColumnsOLD = 131293,
        HIDD_ReportFormatPage = 131296,
        HIDD_DIALOG3 = 131298,
        HIDD_HeaderAndFooterDialog = 131301,
        HIDD_HeaderTemplatesDialog = 131302,
        HIDD_FooterTemplatesDialog = 131305,
        HIDD_FontsDialog = 131307,
        HIDD_ReportMarginsDialog = 131308,
        HIDD_AmortDialog = 131310,
        HIDD_ReportRangeDialog = 131311,
        HIDD_OneMomentPleaseDialog = 131318,
        HIDD_BalanceDialog = 131319,
        HIDD_TotalsDialog = 131320,
        HIDD_TotalsWithAPRDialog = 131321,
        HIDD_ExportScheduleDialog = 131328,
        HIDD_SendingDataDialog = 131329,
        HIDD_SingleLoanDialog = 131330,

        
        HIDD_SSPMIPage = 131344,
        HIDD_EventNoteDialog = 131345,
        HIDD_MyTValueDialog = 131346,
         
    }
}
