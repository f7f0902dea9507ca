/*
 * Builds the minimal starting document: a zero rate, the settings' default compounding, one empty
 * cash flow line and a cleared undo history. It keeps no test document, so KillTestDocument
 * returns at once.
 */
using EllaLinSoftware.TValue6Engine;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    public class BlankDocumentGuide : IGuide
    {
        public BlankDocumentGuide()
        {
        }

        public void FillDocument(TValueDocument newDoc)
        {
            if (newDoc != null)
            {
                newDoc.CashFlowMatrix.NominalAnnualRate = 0.0;
                newDoc.CashFlowMatrix.Compounding = newDoc.CashFlowSettings.DefaultCompoundPeriod;

                newDoc.CashFlowMatrix.CashFlowLines.Add();
                newDoc.UndoRedoManager.Clear();
            }
        }

        public void KillTestDocument()
        {
            return;
        }
    }
}
