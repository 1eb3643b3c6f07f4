using System.Collections.Generic;

namespace SolriTor.Operation
{
    /// <summary>
    /// The two stacks behind undo and redo. It only stores the records; DUndoRedo replays them and
    /// pushes each one onto the other stack.
    /// </summary>
    public class UndoRedoHelper
    {
        private readonly Stack<object> undoStack = new Stack<object>();
        private readonly Stack<object> redoStack = new Stack<object>();

        public static UndoRedoHelper Instance { get; } = new UndoRedoHelper();

        /// <summary>
        /// A new edit clears the redo stack, as what was undone can no longer be redone; a record
        /// pushed back by a redo keeps it.
        /// </summary>
        public void PushToUndoStack<T>(T obj, bool isClearRedoStack)
        {
            undoStack.Push(obj);
            if (isClearRedoStack)
            {
                redoStack.Clear();
            }
        }

        public void PushToRedoStack(object obj)
        {
            redoStack.Push(obj);
        }

        /// <summary>
        /// Takes the latest record off the undo stack; null when there is none.
        /// </summary>
        public object Undo()
        {
            return undoStack.Count > 0 ? undoStack.Pop() : null;
        }

        /// <summary>
        /// Takes the latest record off the redo stack; null when there is none.
        /// </summary>
        public object Redo()
        {
            return redoStack.Count > 0 ? redoStack.Pop() : null;
        }

        public int UndoCount()
        {
            return undoStack.Count;
        }

        public bool CanUndo()
        {
            return undoStack.Count > 0;
        }

        public bool CanRedo()
        {
            return redoStack.Count > 0;
        }
    }
}
