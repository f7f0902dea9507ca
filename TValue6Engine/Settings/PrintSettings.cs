using System;
using System.ComponentModel;
using System.Drawing.Printing;

namespace EllaLinSoftware.TValue6Engine.Settings
{
    /// <summary>A document's print settings: printer, copies and the preview page shown.</summary>
    public class PrintSettings : INotifyPropertyChanged
    {
        internal PrintSettings(TValueDocument document)
        {
            throw new NotImplementedException();
        }

        public static PrinterSettings.StringCollection InstalledPrinters { get { return PrinterSettings.InstalledPrinters; } }

        public PrintDocument PrintDocument { get; private set; }
        public int Copies { get; set; }
        /// <summary>The preview page shown, from 1.</summary>
        public int CurrentPage { get; private set; }
        public int PageCount { get; internal set; }
        public bool CanIncrementCopies { get { throw new NotImplementedException(); } }
        public bool CanDecrementCopies { get { throw new NotImplementedException(); } }
        public bool CanNextPage { get { throw new NotImplementedException(); } }
        public bool CanPreviousPage { get { throw new NotImplementedException(); } }

        public void NextPage()
        {
            throw new NotImplementedException();
        }

        public void PreviousPage()
        {
            throw new NotImplementedException();
        }

        /// <summary>Re-reads the printer settings after a dialog changed them.</summary>
        public void RefreshPropertiesProxy()
        {
            throw new NotImplementedException();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
