using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EllaLinSoftware.TValue6Engine.Reports.Amortization;
using EllaLinSoftware.TValue6Engine.Settings;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// One amortization document: its cash-flow matrix, settings, undo history, schedule and
    /// report, and the file it is kept in.
    /// </summary>
    public class TValueDocument : IDisposable
    {
        private static int lastHandle;

        internal TValueDocument(Workspace workspace)
        {
            Workspace = workspace;
            CashFlowSettings = new CashFlowSettings(workspace, this);
            ComputeSettings = new ComputeSettings(workspace, this);
            CashFlowMatrix = new CashFlowMatrix(this);
            UndoRedoManager = new UndoRedoManager(this);
            AmortizationSchedule = new AmortizationSchedule(this);
            PrintSettings = new PrintSettings(this);
            AmortizationReport = new AmortizationReport(this);

            // A new document is named by its handle, so two new documents saved to the temp
            // folder one after the other do not overwrite each other.
            CfmHandle = Interlocked.Increment(ref lastHandle);
            DirectoryName = "";
            FileName = "Untitled" + CfmHandle;
            FileExtension = "TV6";
        }

        internal Workspace Workspace { get; private set; }

        public CashFlowMatrix CashFlowMatrix { get; private set; }
        public CashFlowSettings CashFlowSettings { get; private set; }
        public ComputeSettings ComputeSettings { get; private set; }
        public UndoRedoManager UndoRedoManager { get; private set; }
        public AmortizationSchedule AmortizationSchedule { get; private set; }
        public AmortizationReport AmortizationReport { get; private set; }
        public PrintSettings PrintSettings { get; private set; }

        /// <summary>The folder of the file; "" while the document was never saved.</summary>
        public string DirectoryName { get; set; }
        /// <summary>The file's name without its extension.</summary>
        public string FileName { get; private set; }
        /// <summary>The format written by Save: "TV6" or "TV5" ("TV4" is read only).</summary>
        public string FileExtension { get; set; }
        public string FullPath { get { return Path.Combine(DirectoryName ?? "", FileName + "." + FileExtension); } }
        /// <summary>True while the document has changes that are not saved.</summary>
        public bool IsDirty { get; set; }
        /// <summary>A note from the last Load, or null.</summary>
        public string LoadWarning { get; private set; }
        /// <summary>The document's handle in the workspace.</summary>
        public int CfmHandle { get; private set; }

        /// <summary>Solves the unknown amounts and builds the schedule.</summary>
        public void Calculate()
        {
            Calculation.Run(this);
        }

        /// <summary>Writes the document to FullPath in the format FileExtension names.</summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(DirectoryName))
                throw new InvalidOperationException("The document has no folder yet. Choose where to save it with Save As. [E 2101]");
            Write(FullPath, FileExtension);
        }

        /// <summary>Writes the document to this path in the format its extension names; the document then is that file.</summary>
        public void Save(string fullPath)
        {
            string format = DocumentFile.FormatOf(fullPath);
            Write(fullPath, format);
            SetPath(fullPath);
        }

        /// <summary>Loads a TV6, TV5 or TV4 file into this document, which then is that file.</summary>
        public void Load(string fullPath)
        {
            LoadWarning = null;
            DocumentFile.Read(this, fullPath);
            SetPath(fullPath);
            if (FileExtension == "TV4")
                LoadWarning = "This is a TValue 4 file, which can be opened but not saved. Save it as a TValue 6 or TValue 5 file to keep your changes.";

            // The schedule is built again from what was read.
            AmortizationSchedule.Rows = new List<AmortizationScheduleRow>();
            CashFlowMatrix.IsRoundingMessageRequired = false;
            CashFlowMatrix.IsDirty = true;
            UndoRedoManager.Clear();
            IsDirty = false;
        }

        /// <summary>False, with the reason, when the document cannot be written to this path's format.</summary>
        public bool CanSave(string fullPath, out string errorMessage)
        {
            errorMessage = DocumentFile.Refusal(this, DocumentFile.FormatOf(fullPath));
            if (errorMessage == null)
            {
                errorMessage = string.Empty;
                return true;
            }
            return false;
        }

        /// <summary>Takes the document out of the workspace.</summary>
        public void Dispose()
        {
            if (Workspace != null)
                Workspace.Documents.Remove(this);
        }

        private void Write(string path, string format)
        {
            string refusal = DocumentFile.Refusal(this, format);
            if (refusal != null)
                throw new InvalidOperationException(refusal);
            DocumentFile.Write(this, path, format);
            IsDirty = false;
        }

        private void SetPath(string fullPath)
        {
            string path = Path.GetFullPath(fullPath);
            DirectoryName = Path.GetDirectoryName(path);
            FileName = Path.GetFileNameWithoutExtension(path);
            FileExtension = DocumentFile.FormatOf(path);
        }
    }
}
