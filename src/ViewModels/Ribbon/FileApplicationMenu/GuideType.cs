/*
 * Enumerates the document guide kinds, from a blank document to mortgage, loan and lease guides.
 */
namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    public enum GuideType
    {
        BlankDocumentGuide,
        BasicMortgageGuide,
        AdjustableRateMortgageGuide,
        CommercialLoanGuide,
        AutoLoanGuide,
        CanadianMortgageGuide,
        LeaseGuide,
    }
}
