using System;
using System.IO;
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
        internal TValueDocument(Workspace workspace)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public void Save()
        {
            throw new NotImplementedException();
        }

        public void Save(string fullPath)
        {
            throw new NotImplementedException();
        }

        public void Load(string fullPath)
        {
            throw new NotImplementedException();
        }

        /// <summary>False, with the reason, when the document cannot be written to this path's format.</summary>
        public bool CanSave(string fullPath, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
