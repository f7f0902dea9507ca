// Stand-in for the report viewer: the product's report viewer is outside this code, so the report
// is rendered plainly here. The schedule rows become text pages (a header with the document's
// label, rate and compounding; a column header; a fixed number of rows per page), drawn with
// System.Drawing for the preview image and for printing, and with PDFsharp for the PDF export.
// No layout engine, themes or fonts dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using EllaLinSoftware.TValue6Engine.Enums;
using EllaLinSoftware.TValue6Engine.Settings;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace EllaLinSoftware.TValue6Engine.Reports.Amortization
{
    /// <summary>The amortization report of a document: preview, printing and PDF export.</summary>
    public class AmortizationReport : INotifyPropertyChanged
    {
        /// <summary>Schedule rows on each page.</summary>
        internal const int RowsPerPage = 40;

        // The page is laid out in points (1/72 inch): Letter paper with one-inch margins. The
        // 450 x 648 point text block also fits inside A4 with the same margins.
        private const float PageWidth = 612f;
        private const float PageHeight = 792f;
        private const float Margin = 72f;
        private const float BlockHeight = PageHeight - 2 * Margin;
        private const float LineHeight = 13f;
        private const float FontSize = 9f;
        private const float TitleFontSize = 12f;
        private const string FontName = "Arial";
        // The preview image is drawn at screen resolution.
        private const int PreviewDpi = 96;

        private static readonly string[] ColumnTitles = { "No.", "Date", "Event", "Amount", "Interest", "Principal", "Balance" };
        // The left edge of a left-aligned column, the right edge of a right-aligned one.
        private static readonly float[] ColumnX = { 22f, 30f, 90f, 240f, 310f, 380f, 450f };
        private static readonly bool[] ColumnRight = { true, false, false, true, true, true, true };

        private readonly TValueDocument document;
        private bool isBusy;

        internal AmortizationReport(TValueDocument document)
        {
            this.document = document;
            document.AmortizationSchedule.PropertyChanged += AmortizationSchedule_PropertyChanged;
        }

        /// <summary>What the report is rendered for next; this stand-in draws preview and print pages alike.</summary>
        public ReportRenderMode ReportRenderAs { get; set; }

        /// <summary>True while the report renders.</summary>
        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>The PNG image of the preview page that PrintSettings.CurrentPage names.</summary>
        public byte[] PreviewPageImage
        {
            get
            {
                List<List<TextItem>> pages = LayOut();
                PrintSettings settings = document.PrintSettings;
                settings.PageCount = pages.Count;
                IsBusy = true;
                try
                {
                    int pixelWidth = (int)(PageWidth * PreviewDpi / 72);
                    int pixelHeight = (int)(PageHeight * PreviewDpi / 72);
                    using (Bitmap bitmap = new Bitmap(pixelWidth, pixelHeight))
                    {
                        bitmap.SetResolution(PreviewDpi, PreviewDpi);
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.Clear(Color.White);
                            graphics.PageUnit = GraphicsUnit.Pixel;
                            float scale = PreviewDpi / 72f;
                            DrawPage(graphics, Margin * scale, Margin * scale, scale, pages[settings.CurrentPage - 1]);
                        }
                        using (MemoryStream stream = new MemoryStream())
                        {
                            bitmap.Save(stream, ImageFormat.Png);
                            return stream.ToArray();
                        }
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>Lays the report out again for the viewer named by caller.</summary>
        public void AttachReport(string caller)
        {
            OnScheduleChanged();
        }

        /// <summary>Prints the schedule with the document's PrintSettings.</summary>
        public void PrintReport()
        {
            EnsureSchedule();
            List<List<TextItem>> pages = LayOut();
            PrintSettings settings = document.PrintSettings;
            settings.PageCount = pages.Count;
            PrintDocument printDocument = settings.PrintDocument;
            printDocument.DocumentName = Title();
            // Each page is drawn once; the printer makes the copies.
            printDocument.PrinterSettings.Copies = (short)settings.Copies;
            int next = 0;
            PrintPageEventHandler printPage = (sender, e) =>
            {
                // A printer's graphics and MarginBounds are in hundredths of an inch.
                e.Graphics.PageUnit = GraphicsUnit.Display;
                DrawPage(e.Graphics, e.MarginBounds.Left, e.MarginBounds.Top, 100f / 72f, pages[next]);
                next++;
                e.HasMorePages = next < pages.Count;
            };
            printDocument.PrintPage += printPage;
            IsBusy = true;
            try
            {
                printDocument.Print();
            }
            finally
            {
                printDocument.PrintPage -= printPage;
                IsBusy = false;
            }
        }

        /// <summary>The report as a PDF, one PDF page per report page. PDF is the only export type.</summary>
        public MemoryStream ExportReportStream(ReportExportType type)
        {
            EnsureSchedule();
            List<List<TextItem>> pages = LayOut();
            document.PrintSettings.PageCount = pages.Count;
            IsBusy = true;
            try
            {
                // A test or host may set its own font resolver; otherwise Windows' fonts are used.
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                }
                XFont font = new XFont(FontName, FontSize, XFontStyleEx.Regular);
                XFont titleFont = new XFont(FontName, TitleFontSize, XFontStyleEx.Bold);
                MemoryStream stream = new MemoryStream();
                using (PdfDocument pdf = new PdfDocument())
                {
                    pdf.Info.Title = Title();
                    foreach (List<TextItem> page in pages)
                    {
                        PdfPage pdfPage = pdf.AddPage();
                        pdfPage.Width = XUnit.FromPoint(PageWidth);
                        pdfPage.Height = XUnit.FromPoint(PageHeight);
                        using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                        {
                            foreach (TextItem item in page)
                            {
                                graphics.DrawString(item.Text, item.IsTitle ? titleFont : font, XBrushes.Black,
                                    Margin + item.X, Margin + item.Y, item.AlignRight ? XStringFormats.TopRight : XStringFormats.TopLeft);
                            }
                        }
                    }
                    pdf.Save(stream, false);
                }
                return stream;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void AmortizationSchedule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Rows")
            {
                OnScheduleChanged();
            }
        }

        /// <summary>Lays the report out again for new rows and tells the preview.</summary>
        private void OnScheduleChanged()
        {
            document.PrintSettings.PageCount = LayOut().Count;
            OnPreviewPageChanged();
        }

        /// <summary>Called by PrintSettings when the preview shows another page.</summary>
        internal void OnPreviewPageChanged()
        {
            OnPropertyChanged("PreviewPageImage");
        }

        /// <summary>The number of pages that this many schedule rows fill; at least one.</summary>
        internal static int PageCountFor(int rowCount)
        {
            return Math.Max(1, (rowCount + RowsPerPage - 1) / RowsPerPage);
        }

        // Printing and the export may come before any schedule was built (ShellVM.Print calls
        // PrintReport straight after an optional Calculate), so they build it when it is missing
        // or stale. A document with no lines prints its header only.
        private void EnsureSchedule()
        {
            AmortizationSchedule schedule = document.AmortizationSchedule;
            CashFlowMatrix matrix = document.CashFlowMatrix;
            if (matrix.CashFlowLines.Count > 0 && (schedule.Rows.Count == 0 || matrix.IsDirty))
            {
                schedule.GenerateSchedule();
            }
        }

        private string Title()
        {
            string label = document.CashFlowMatrix.Label;
            return string.IsNullOrEmpty(label) ? "Amortization Schedule" : "Amortization Schedule: " + label;
        }

        private List<List<TextItem>> LayOut()
        {
            IList<AmortizationScheduleRow> rows = document.AmortizationSchedule.Rows;
            CashFlowMatrix matrix = document.CashFlowMatrix;
            string title = Title();
            string terms = string.Format("Nominal annual rate: {0:0.000}%    Compounding: {1}",
                matrix.NominalAnnualRate, matrix.Compounding);
            int pageCount = PageCountFor(rows.Count);
            List<List<TextItem>> pages = new List<List<TextItem>>();
            for (int p = 0; p < pageCount; p++)
            {
                List<TextItem> page = new List<TextItem>();
                page.Add(new TextItem(0, 0, title, false, true));
                page.Add(new TextItem(0, 2 * LineHeight, terms, false, false));
                float y = 4 * LineHeight;
                for (int c = 0; c < ColumnTitles.Length; c++)
                {
                    page.Add(new TextItem(ColumnX[c], y, ColumnTitles[c], ColumnRight[c], false));
                }
                y += LineHeight + 4;
                for (int r = p * RowsPerPage; r < rows.Count && r < (p + 1) * RowsPerPage; r++)
                {
                    AmortizationScheduleRow row = rows[r];
                    string[] cells =
                    {
                        (r + 1).ToString(), row.Date.ToString("d"), row.EventName, row.Amount.ToString("N2"),
                        row.Interest.ToString("N2"), row.Principal.ToString("N2"), row.Balance.ToString("N2")
                    };
                    for (int c = 0; c < cells.Length; c++)
                    {
                        page.Add(new TextItem(ColumnX[c], y, cells[c], ColumnRight[c], false));
                    }
                    y += LineHeight;
                }
                page.Add(new TextItem(ColumnX[ColumnX.Length - 1], BlockHeight - LineHeight,
                    string.Format("Page {0} of {1}", p + 1, pageCount), true, false));
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// Draws a page with its top left margin at (left, top); scale turns points into the
        /// graphics' units. Positions are scaled here rather than by a page unit or transform,
        /// which libgdiplus does not apply to text positions.
        /// </summary>
        private static void DrawPage(Graphics graphics, float left, float top, float scale, List<TextItem> page)
        {
            using (Font font = new Font(FontName, FontSize, GraphicsUnit.Point))
            using (Font titleFont = new Font(FontName, TitleFontSize, FontStyle.Bold, GraphicsUnit.Point))
            using (StringFormat alignLeft = new StringFormat())
            using (StringFormat alignRight = new StringFormat { Alignment = StringAlignment.Far })
            {
                foreach (TextItem item in page)
                {
                    graphics.DrawString(item.Text, item.IsTitle ? titleFont : font, Brushes.Black,
                        left + item.X * scale, top + item.Y * scale, item.AlignRight ? alignRight : alignLeft);
                }
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A piece of text on a page, placed in points from the top left margin.</summary>
        private struct TextItem
        {
            public readonly float X;
            public readonly float Y;
            public readonly string Text;
            public readonly bool AlignRight;
            public readonly bool IsTitle;

            public TextItem(float x, float y, string text, bool alignRight, bool isTitle)
            {
                X = x;
                Y = y;
                Text = text;
                AlignRight = alignRight;
                IsTitle = isTitle;
            }
        }
    }
}
