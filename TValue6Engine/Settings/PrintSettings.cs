using System;
using System.ComponentModel;
using System.Drawing.Printing;

namespace EllaLinSoftware.TValue6Engine.Settings
{
    /// <summary>A document's print settings: printer, copies and the preview page shown.</summary>
    public class PrintSettings : INotifyPropertyChanged
    {
        // Copies run from 1 to 99: a print is at least one copy, and 99 is a plain ceiling for the
        // up and down buttons of the preview.
        internal const int MinCopies = 1;
        internal const int MaxCopies = 99;

        private readonly TValueDocument document;
        private int copies;
        // A report always has its first page, even with no rows.
        private int pageCount = 1;

        internal PrintSettings(TValueDocument document)
        {
            this.document = document;
            PrintDocument = new PrintDocument();
            Copies = MinCopies;
            CurrentPage = 1;
        }

        public static PrinterSettings.StringCollection InstalledPrinters { get { return PrinterSettings.InstalledPrinters; } }

        /// <summary>The document printed to; the Page Setup and Print dialogs edit its PrinterSettings.</summary>
        public PrintDocument PrintDocument { get; private set; }

        /// <summary>The number of copies printed, kept within 1..99 and in PrinterSettings.Copies.</summary>
        public int Copies
        {
            get { return copies; }
            set
            {
                copies = Math.Max(MinCopies, Math.Min(MaxCopies, value));
                PrintDocument.PrinterSettings.Copies = (short)copies;
                OnPropertyChanged("Copies");
                OnPropertyChanged("CanIncrementCopies");
                OnPropertyChanged("CanDecrementCopies");
            }
        }

        /// <summary>The preview page shown, from 1.</summary>
        public int CurrentPage { get; private set; }

        /// <summary>The pages of the report as last laid out; the report sets it.</summary>
        public int PageCount
        {
            get { return pageCount; }
            internal set
            {
                if (value == pageCount)
                {
                    return;
                }
                pageCount = value;
                OnPropertyChanged("PageCount");
                // Fewer pages than before: show the last one instead of a page that is gone.
                if (CurrentPage > pageCount)
                {
                    ShowPage(pageCount);
                }
                else
                {
                    OnPagingChanged();
                }
            }
        }

        public bool CanIncrementCopies { get { return copies < MaxCopies; } }
        public bool CanDecrementCopies { get { return copies > MinCopies; } }
        public bool CanNextPage { get { return CurrentPage < pageCount; } }
        public bool CanPreviousPage { get { return CurrentPage > 1; } }

        public void NextPage()
        {
            if (CanNextPage)
            {
                ShowPage(CurrentPage + 1);
            }
        }

        public void PreviousPage()
        {
            if (CanPreviousPage)
            {
                ShowPage(CurrentPage - 1);
            }
        }

        /// <summary>Re-reads the printer settings after a dialog changed them.</summary>
        public void RefreshPropertiesProxy()
        {
            // The Print dialog may have changed the copies; the setter brings them back into range.
            Copies = PrintDocument.PrinterSettings.Copies;
            OnPropertyChanged("PrintDocument");
        }

        private void ShowPage(int page)
        {
            CurrentPage = page;
            OnPropertyChanged("CurrentPage");
            OnPagingChanged();
            document.AmortizationReport.OnPreviewPageChanged();
        }

        private void OnPagingChanged()
        {
            OnPropertyChanged("CanNextPage");
            OnPropertyChanged("CanPreviousPage");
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
    }
}
