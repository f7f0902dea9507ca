/*
 * Lets the user email either the current document file or a PDF of its amortization report,
 * through a mail dialog with the file attached. Each send command first points the parent
 * document's folder at the temp directory, writes the attachment there, opens the dialog, and
 * deletes the temp file. It then restores the folder in a finally block. The parent document is
 * fetched from the engine service on each access, so a command always acts on whichever document
 * is current when it runs. Failures are logged and swallowed, so the user gets no error message
 * from these commands.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using EllaLinSoftware.TValue6Engine;
using EllaLinSoftware.TValue6Engine.Enums;
using EllaLinSoftware.TValue6Engine.Reports;
using EllaLinSoftware.TValue6Engine.Reports.Amortization;
using TValueApp.AmortizationScheduleModule.ViewModels;
using TValueApp.Infrastructure;
using TValueApp.Infrastructure.Controls;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu
{
    public class SendToVM : NotificationObject, ISendToVM
    {
        /// <summary>
        /// Text placed in the mail body for both commands; the leading blank lines leave room above
        /// it for the user's own message.
        /// </summary>
        const string body =
            "\n\n\nTValue is the industry standard for amortization.  To find out more or to get your copy of TValue, visit http://www.softwarevendor.example/tvalue-products.";

        SingletonTValueEngineService tvalueEngineService;
        EventAggregator eventAggregator;
        AmortizationScheduleVM amortizationScheduleViewModel;

        public ICommand SendDocAsAttachmentCommand { get; private set; }
        public ICommand SendPDFAsAttachmentCommand { get; private set; }

        /// <summary>
        /// The DelegateCommand and the ICommand property hold the same instance; the typed one is
        /// kept so callers can reach DelegateCommand members.
        /// </summary>
        public DelegateCommand<object> SendDocAsAttachmentDelegateCommand { get; private set; }
        public DelegateCommand<object> SendPDFAsAttachmentDelegateCommand { get; private set; }

        public SendToVM(ISingletonTValueEngineService tvalueEngineService, IEventAggregator eventAggregator, IAmortizationScheduleVM amortizationScheduleViewModel) {
            // The interfaces are cast to concrete types, so passing any other implementation
            // throws InvalidCastException here, at construction time.
            this.tvalueEngineService = (SingletonTValueEngineService)tvalueEngineService;
            this.eventAggregator = (EventAggregator)eventAggregator;
            this.amortizationScheduleViewModel = (AmortizationScheduleVM)amortizationScheduleViewModel;
            // CanGeneric ignores its argument and returns true, so both commands are always
            // enabled and never need a requery.
            SendDocAsAttachmentDelegateCommand = new DelegateCommand<object>(new Action<object>(SendDocAsAttachment), new Func<object, bool>(this.CanGeneric));
            SendDocAsAttachmentCommand = this.SendDocAsAttachmentDelegateCommand;
            SendPDFAsAttachmentDelegateCommand = new DelegateCommand<object>(new Action<object>(SendPDFAsAttachment), new Func<object, bool>(this.CanGeneric));
            SendPDFAsAttachmentCommand = this.SendPDFAsAttachmentDelegateCommand;
        }

        private bool CanGeneric(object arg)
        {
            return true;
        }

        private void SendDocAsAttachment(object arg) {
            try {
                Logging.Log("SendToVM.cs, SendDocAsAttachment started.");
                using (WaitCursor waitCursor = new WaitCursor()) {

                    // Modified Jan 2015
                    // Add saved single document to attachment so that when the user sends, we will send a single document.
                    // 1. Save the document, to the temp folder if it has no folder yet.
                    // 2. Send document with message.
                    // 3. Delete the temp copy.
                    // 4. Restore original save path.
                    bool isSavedToTemp = this.ParentDocument.DirectoryName == String.Empty;
                    // Kept so the finally block can put back exactly what was there before,
                    // including the no-folder case.
                    var originalDirectoryName = ParentDocument.DirectoryName;
                    if (isSavedToTemp)
                        ParentDocument.DirectoryName = Path.GetTempPath();

                    // The location is put back in the finally block, also when the save or the mail
                    // fails, so that later saves do not land in the temp folder.
                    try {
                        Logging.Log("SendToVM.cs, SendDocAsAttachment, ParentDocument.DirectoryName=" + ParentDocument.DirectoryName);
                        Logging.Log("SendToVM.cs, SendDocAsAttachment, ParentDocument.FullPath=" + ParentDocument.FullPath);
                        // Only a document with no folder is redirected, so a document that already
                        // has one is saved in place as a side effect of sending.
                        ParentDocument.Save();
                        Logging.Log("SendToVM.cs, SendDocAsAttachment, Save finished.");
                        MapiMailMessage mapiMailMessage =
                            new MapiMailMessage("TValue File: " + ParentDocument.CashFlowMatrix.Label, body);
                        // The attachment path is read after the save, when DirectoryName may point
                        // at the temp folder.
                        mapiMailMessage.Files.Add(ParentDocument.FullPath);
                        mapiMailMessage.ShowDialog();
                    
                        // The delete is limited to the temp case so that a document saved in its
                        // own folder keeps its file.
                        if (isSavedToTemp)
                            File.Delete(ParentDocument.FullPath);
                    }
                    finally {
                        ParentDocument.DirectoryName = originalDirectoryName;
                    }
                    // This runs only if the inner block completes; after a successful send the
                    // document is flagged dirty whether or not it was before.
                    ParentDocument.IsDirty = true;
                }
                Logging.Log("SendToVM.cs, SendDocAsAttachment finished.\r\n");
            }
            catch (Exception ex) {
                // The using block has already disposed the WaitCursor by the time this runs, so
                // the cursor is restored on failure too.
                Logging.LogException(ex, "SendToVM.cs, SendDocAsAttachment failed.");
            }

        }

        private void SendPDFAsAttachment(object arg) {
            try {
                Logging.Log("SendToVM.cs, SendPDFAsAttachment started.");
                using (WaitCursor waitCursor = new WaitCursor()) {
                    string originalDirectoryName = this.ParentDocument.DirectoryName;
                    // Unlike the document send, this always redirects to temp, so the PDF never
                    // lands beside the saved document.
                    ParentDocument.DirectoryName = Path.GetTempPath();
                    try {
                        // ChangeExtension swaps whatever extension FullPath has, e.g. "Loan.dat"
                        // in the temp folder becomes "Loan.pdf" there.
                        String pdfPath = Path.ChangeExtension(ParentDocument.FullPath, ".pdf");
                        // The schedule is rebuilt only when the cash flows have unsaved edits, so
                        // the exported report matches what is on screen.
                        if (ParentDocument.CashFlowMatrix.IsDirty)
                            ParentDocument.AmortizationSchedule.GenerateSchedule();
                        Logging.Log("SendToVM.cs, SendPDFAsAttachment, pdfPath=" + pdfPath);
                        using (MemoryStream memoryStream = AmortizationReport.ExportReportStream(ReportExportType.PDF)) {
                            // Create truncates, so a longer leftover file with the same name keeps
                            // no tail after the new bytes.
                            using (FileStream fileStream = new FileStream(pdfPath, FileMode.Create)) {

                                memoryStream.Position = 0;
                                // WriteTo copies the stream's whole buffer into the file.
                                memoryStream.WriteTo(fileStream);
                            }
                        }
                        Logging.Log("SendToVM.cs, SendPDFAsAttachment, WriteTo finished.");
                        MapiMailMessage mapiMailMessage =
                            new MapiMailMessage("TValue Amortization Report: " + ParentDocument.CashFlowMatrix.Label, body);
                        mapiMailMessage.Files.Add(pdfPath);
                        mapiMailMessage.ShowDialog();
                        // If anything above throws, this delete is skipped; the finally block still
                        // puts the document's folder back.
                        File.Delete(pdfPath);
                    }
                    finally {
                        ParentDocument.DirectoryName = originalDirectoryName;
                    }
                    // As in the document send, this is skipped when an exception leaves the inner
                    // block.
                    ParentDocument.IsDirty = true;
                }
                Logging.Log("SendToVM.cs, SendPDFAsAttachment finished.\r\n");
            }
            catch (Exception ex) {
                Logging.LogException(ex, "SendToVM.cs, SendPDFAsAttachment failed.");
            }

        }

        /// <summary>
        /// Read through the engine service on every access rather than cached, so it follows
        /// document switches.
        /// </summary>
        public TValueDocument ParentDocument {
            get {
                return tvalueEngineService.MyParentDocument;
            }
        }

        /// <summary>
        /// Shortcut used by the PDF export; it depends on ParentDocument being set.
        /// </summary>
        public AmortizationReport AmortizationReport {
            get {
                return ParentDocument.AmortizationReport;
            }
        }

    }
}
