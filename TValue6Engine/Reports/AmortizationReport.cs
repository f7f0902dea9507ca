using System;
using System.ComponentModel;
using System.IO;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine.Reports.Amortization
{
    /// <summary>The amortization report of a document: preview, printing and PDF export.</summary>
    public class AmortizationReport : INotifyPropertyChanged
    {
        internal AmortizationReport(TValueDocument document)
        {
            throw new NotImplementedException();
        }

        public ReportRenderMode ReportRenderAs { get; set; }
        /// <summary>True while the report renders.</summary>
        public bool IsBusy { get; private set; }
        /// <summary>The PNG image of the preview page that PrintSettings.CurrentPage names.</summary>
        public byte[] PreviewPageImage { get { throw new NotImplementedException(); } }

        public void AttachReport(string caller)
        {
            throw new NotImplementedException();
        }

        /// <summary>Prints the schedule with the document's PrintSettings.</summary>
        public void PrintReport()
        {
            throw new NotImplementedException();
        }

        public MemoryStream ExportReportStream(ReportExportType type)
        {
            throw new NotImplementedException();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
