/*
 * Keeps a document's edit history as two stacks of steps, each step a list of undo and redo action
 * pairs. Edits come in through Record, and BeginBatch and EndBatch pairs gather nested edits into
 * one step; any new step empties the redo stack. Undo pops steps and runs their undo actions, then
 * pushes each step onto the redo stack, and Redo does the reverse. Both PropertyChanged events
 * fire after each Clear, added step or replay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// A document's undo and redo history. Each step is one or more recorded edits (a Calculate or
    /// a sort is one step); undoing replays their opposites through the same setters, so the
    /// document is marked changed again.
    /// </summary>
    public class UndoRedoManager : INotifyPropertyChanged
    {
        private readonly List<List<Edit>> undoSteps = new List<List<Edit>>();
        private readonly List<List<Edit>> redoSteps = new List<List<Edit>>();
        /// <summary>
        /// Non-null only between the outermost BeginBatch and its EndBatch; batchDepth counts the
        /// nesting so inner pairs join the outer step.
        /// </summary>
        private List<Edit> batch;
        private int batchDepth;
        /// <summary>
        /// While set, Record ignores the edits that replayed actions report; otherwise an undo
        /// would push a new step and empty the redo history.
        /// </summary>
        private bool isReplaying;

        internal UndoRedoManager(TValueDocument document)
        {
            Document = document;
        }

        internal TValueDocument Document { get; private set; }

        public bool IsUndoPossible { get { return undoSteps.Count > 0; } }
        public bool IsRedoPossible { get { return redoSteps.Count > 0; } }

        public void Undo() { Undo(1); }
        public void Redo() { Redo(1); }

        /// <summary>
        /// A count larger than the history stops when the history empties; zero or a negative count
        /// moves nothing but still raises the change events.
        /// </summary>
        public void Undo(int steps)
        {
            Replay(undoSteps, redoSteps, steps, true);
        }

        public void Redo(int steps)
        {
            Replay(redoSteps, undoSteps, steps, false);
        }

        /// <summary>Empties both histories.</summary>
        public void Clear()
        {
            undoSteps.Clear();
            redoSteps.Clear();
            OnChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Records an edit as a step of its own, or as part of the open batch.</summary>
        internal void Record(Action undo, Action redo)
        {
            if (isReplaying)
                return;
            Edit edit = new Edit { Undo = undo, Redo = redo };
            if (batch != null)
            {
                batch.Add(edit);
                return;
            }
            AddStep(new List<Edit> { edit });
        }

        /// <summary>Edits recorded until the matching EndBatch make one step.</summary>
        internal void BeginBatch()
        {
            // Only the outermost call opens a batch: Begin, Begin, End, End takes the depth
            // through 1, 2, 1, 0 and makes one step.
            if (batchDepth++ == 0)
                batch = new List<Edit>();
        }

        internal void EndBatch()
        {
            if (--batchDepth > 0)
                return;
            List<Edit> step = batch;
            batch = null;
            // A batch with no edits adds no step, so it leaves the redo history as it was.
            if (step.Count > 0)
                AddStep(step);
        }

        private void AddStep(List<Edit> step)
        {
            undoSteps.Add(step);
            redoSteps.Clear();
            OnChanged();
        }

        private void Replay(List<List<Edit>> from, List<List<Edit>> to, int steps, bool undo)
        {
            for (int i = 0; i < steps && from.Count > 0; i++)
            {
                List<Edit> step = from[from.Count - 1];
                from.RemoveAt(from.Count - 1);
                isReplaying = true;
                try
                {
                    if (undo)
                    {
                        // Last to first, so each edit is reverted against the state it left
                        // behind.
                        for (int k = step.Count - 1; k >= 0; k--)
                            step[k].Undo();
                    }
                    else
                    {
                        foreach (Edit edit in step)
                            edit.Redo();
                    }
                }
                finally
                {
                    // If an action throws, the flag is still cleared, and the popped step is not
                    // added to the other history.
                    isReplaying = false;
                }
                to.Add(step);
            }
            OnChanged();
        }

        private void OnChanged()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("IsUndoPossible"));
                handler(this, new PropertyChangedEventArgs("IsRedoPossible"));
            }
        }

        private class Edit
        {
            public Action Undo;
            public Action Redo;
        }
    }
}
