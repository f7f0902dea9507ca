/*
 * Declares what a guide implements: filling a new TValueDocument, and KillTestDocument.
 */
using EllaLinSoftware.TValue6Engine;

namespace TValueApp.Desktop.ViewModels.Ribbon.FileApplicationMenu.Guides
{
    interface IGuide
    {
        void FillDocument(TValueDocument newDoc);
        void KillTestDocument();
    }
}
