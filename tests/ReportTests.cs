/*
 * Tests the amortization report on a fresh document per test, built by AddLoan as a 10,000 loan
 * repaid in monthly payments. GenerateSchedule fills PrintSettings, whose paging and copy members
 * are checked together with their change notifications and the PNG page preview. The PDF from
 * ExportReportStream is read back with PDFsharp to count its pages and search its text. The
 * constructor installs the font resolver before any report is drawn, and Dispose releases the
 * document before the base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Constants;
using EllaLinSoftware.TValue6Engine.Enums;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace TValue.Tests
{
    /// <summary>The amortization report's preview, copies, paging and PDF export.</summary>
    [Collection("Workspace")]
    public class ReportTests : WorkspaceTest
    {
        /// <summary>
        /// Created in the constructor, so each test gets its own document.
        /// </summary>
        private readonly TValueDocument document;

        public ReportTests()
        {
            // PDFsharp takes one font resolver per process, before its first font; under Mono there
            // are no Windows fonts, so every face comes from DejaVu Sans.
            if (GlobalFontSettings.FontResolver == null)
            {
                // Only the first test instance installs the resolver; later instances find it
                // already set and reuse it.
                GlobalFontSettings.FontResolver = DejaVuFontResolver.Instance;
            }
            document = NewDocument();
        }

        public override void Dispose()
        {
            // The document is released before the base class's own cleanup runs.
            document.Dispose();
            base.Dispose();
        }

        [Fact]
        public void ExportReportStream_WithoutASchedule_HoldsTheSolvedPayment()
        {
            // 10,000 at 12% compounded monthly, repaid in 12 monthly payments:
            // 10000 * 0.01 / (1 - 1.01^-12) = 888.4879.
            AddLoan(12);

            // No GenerateSchedule call comes first; the export alone has to solve the unknown
            // payment.
            using (MemoryStream stream = document.AmortizationReport.ExportReportStream(ReportExportType.PDF))
            {
                PdfDocument pdf = Open(stream);
                Assert.Equal(1, pdf.PageCount);
                string text = PageText(pdf.Pages[0]);
                // PDF literal strings are wrapped in parentheses. N2 follows the current culture,
                // so the expected text matches however the report formats numbers on this machine.
                Assert.Contains("(" + 10000.0.ToString("N2") + ")", text);
                // 888.4879 rounded to cents is 888.49.
                Assert.Contains("(" + 888.49.ToString("N2") + ")", text);
            }
        }

        [Theory]
        [InlineData(12, 1)]
        [InlineData(79, 2)]
        [InlineData(80, 3)]
        public void GenerateSchedule_LaysOutFortyRowsAPage(int payments, int pages)
        {
            // One row for the loan and one for each payment.
            AddLoan(payments);

            document.AmortizationReport.ReportRenderAs = ReportRenderMode.PrintPreview;
            document.AmortizationSchedule.GenerateSchedule();

            // The page count in the settings has to agree with the pages in the exported PDF.
            Assert.Equal(pages, document.PrintSettings.PageCount);
            using (MemoryStream stream = document.AmortizationReport.ExportReportStream(ReportExportType.PDF))
            {
                Assert.Equal(pages, Open(stream).PageCount);
            }
        }

        [Fact]
        public void NextAndPreviousPage_StayWithinTheReportAndChangeThePreview()
        {
            // 81 rows, so the report runs to 3 pages.
            AddLoan(80);
            document.AmortizationSchedule.GenerateSchedule();
            var settings = document.PrintSettings;
            var raised = new List<string>();
            settings.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            document.AmortizationReport.PropertyChanged += (s, e) => raised.Add("Report." + e.PropertyName);

            Assert.Equal(1, settings.CurrentPage);
            Assert.False(settings.CanPreviousPage);
            byte[] first = document.AmortizationReport.PreviewPageImage;
            // At page 1 PreviousPage leaves the page unchanged.
            settings.PreviousPage();
            Assert.Equal(1, settings.CurrentPage);

            settings.NextPage();
            settings.NextPage();
            // The third NextPage call would go past page 3, so the page stays there.
            settings.NextPage();
            Assert.Equal(3, settings.CurrentPage);
            Assert.False(settings.CanNextPage);
            Assert.True(settings.CanPreviousPage);
            Assert.Contains("CanNextPage", raised);
            Assert.Contains("CanPreviousPage", raised);
            Assert.Contains("Report.PreviewPageImage", raised);
            byte[] last = document.AmortizationReport.PreviewPageImage;
            // The first four bytes of the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { last[0], last[1], last[2], last[3] });
            // Pages 1 and 3 render different previews.
            Assert.NotEqual(first, last);

            settings.PreviousPage();
            Assert.Equal(2, settings.CurrentPage);

            // A shorter schedule takes the preview back onto a page that still exists.
            document.CashFlowMatrix.CashFlowLines[1].Number = 12;
            // 12 payments make 13 rows, one page, so the current page falls from 2 to 1.
            document.AmortizationSchedule.GenerateSchedule();
            Assert.Equal(1, settings.PageCount);
            Assert.Equal(1, settings.CurrentPage);
            Assert.False(settings.CanPreviousPage);
        }

        [Theory]
        [InlineData(0, 1, true, false)]
        [InlineData(1, 1, true, false)]
        [InlineData(2, 2, true, true)]
        [InlineData(99, 99, false, true)]
        [InlineData(100, 99, false, true)]
        public void Copies_StayFromOneToNinetyNine(int copies, int expected, bool canIncrement, bool canDecrement)
        {
            var settings = document.PrintSettings;
            var raised = new List<string>();
            settings.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            settings.Copies = copies;

            Assert.Equal(expected, settings.Copies);
            // The clamped value is also written to the System.Drawing.Printing printer settings.
            Assert.Equal(expected, settings.PrintDocument.PrinterSettings.Copies);
            Assert.Equal(canIncrement, settings.CanIncrementCopies);
            Assert.Equal(canDecrement, settings.CanDecrementCopies);
            // Both notifications are expected in every case, including when 1 is set.
            Assert.Contains("CanIncrementCopies", raised);
            Assert.Contains("CanDecrementCopies", raised);
        }

        [Fact]
        public void RefreshPropertiesProxy_TakesTheCopiesThePrintDialogSet()
        {
            var settings = document.PrintSettings;
            var raised = new List<string>();
            settings.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // Stands in for a print dialog that changes the copies on the printer settings
            // directly; RefreshPropertiesProxy carries the value back into Copies.
            settings.PrintDocument.PrinterSettings.Copies = 7;
            settings.RefreshPropertiesProxy();

            Assert.Equal(7, settings.Copies);
            Assert.True(settings.CanDecrementCopies);
            Assert.Contains("CanDecrementCopies", raised);
        }

        /// <summary>A loan of 10,000 on 1 Jan 2024 at 12% compounded monthly, repaid by unknown monthly payments from 1 Feb.</summary>
        private void AddLoan(int payments)
        {
            CashFlowMatrix matrix = document.CashFlowMatrix;
            CustomEventCollection events = document.CashFlowSettings.CustomEvents;
            // 12% compounded monthly is 1% a period, the rate behind 888.4879.
            matrix.NominalAnnualRate = 12;
            matrix.Compounding = TVCompoundPeriod.Monthly;

            // The loan goes in at index 0 and the payment at index 1, the index the paging test
            // edits.
            CashFlowLine loan = matrix.CashFlowLines.Add();
            loan.CustomEvent = events.GetEventByName(PredefinedCustomEventNames.Loan);
            loan.Date = new DateTime(2024, 1, 1);
            loan.Amount = 10000;
            loan.Number = 1;

            CashFlowLine payment = matrix.CashFlowLines.Add();
            payment.CustomEvent = events.GetEventByName(PredefinedCustomEventNames.Payment);
            payment.Date = new DateTime(2024, 2, 1);
            payment.Period = TVEventPeriod.Monthly;
            // The payment amount is left unknown, so it is solved for whenever the schedule is
            // generated or exported.
            payment.Amount = Global.UNKNOWN;
            payment.Number = payments;
        }

        private static PdfDocument Open(MemoryStream stream)
        {
            // Rewound so the reader sees the PDF from its first byte, wherever the export left the
            // position.
            stream.Position = 0;
            return PdfReader.Open(stream, PdfDocumentOpenMode.Import);
        }

        /// <summary>The page's decoded content stream; PDFsharp writes this text as literal strings.</summary>
        private static string PageText(PdfPage page)
        {
            // CreateSingleContent joins the page's content streams into one, and UnfilteredValue
            // decompresses it. ASCII decoding is enough because the checked digits, separators and
            // parentheses are ASCII.
            return Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
        }

        /// <summary>
        /// Maps every family to one face name and serves that face's bytes from a fixed file, so
        /// DejaVu Sans must be installed at that path.
        /// </summary>
        private sealed class DejaVuFontResolver : IFontResolver
        {
            internal static readonly DejaVuFontResolver Instance = new DejaVuFontResolver();

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // The bold and italic flags are passed on, so PDFsharp simulates those styles from
                // the regular face.
                return new FontResolverInfo("DejaVuSans", isBold, isItalic);
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            }
        }
    }
}
