using System;
using System.ComponentModel;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>A document's undo and redo history.</summary>
    public class UndoRedoManager : INotifyPropertyChanged
    {
        internal UndoRedoManager(TValueDocument document)
        {
            throw new NotImplementedException();
        }

        public bool IsUndoPossible { get { throw new NotImplementedException(); } }
        public bool IsRedoPossible { get { throw new NotImplementedException(); } }

        public void Undo() { Undo(1); }
        public void Redo() { Redo(1); }

        public void Undo(int steps)
        {
            throw new NotImplementedException();
        }

        public void Redo(int steps)
        {
            throw new NotImplementedException();
        }

        /// <summary>Empties both histories.</summary>
        public void Clear()
        {
            throw new NotImplementedException();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
