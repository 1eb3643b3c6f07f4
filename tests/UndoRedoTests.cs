using SolriTor.Operation;
using Xunit;

namespace SolriTor.Tests
{
    public class UndoRedoTests
    {
        /// <summary>
        /// The stack calls in the order DUndoRedo makes them: an undo pops a record and pushes its
        /// reverse for redo; a redo pops it and pushes back for undo keeping the redo stack; a new
        /// edit clears it.
        /// </summary>
        [Fact]
        public void UndoAndRedoReturnTheRecordsInOrder()
        {
            UndoRedoHelper helper = new UndoRedoHelper();
            Assert.Null(helper.Undo());
            Assert.Null(helper.Redo());
            Assert.False(helper.CanUndo());
            Assert.False(helper.CanRedo());

            DPropertyChangedObject move = new DPropertyChangedObject();
            DItemUndoRedoObject add = new DItemUndoRedoObject();
            helper.PushToUndoStack(move, true);
            helper.PushToUndoStack(add, true);
            Assert.Equal(2, helper.UndoCount());

            Assert.Same(add, helper.Undo());
            helper.PushToRedoStack(add);
            Assert.Same(move, helper.Undo());
            helper.PushToRedoStack(move);
            Assert.False(helper.CanUndo());

            Assert.Same(move, helper.Redo());
            helper.PushToUndoStack(move, false);
            Assert.True(helper.CanRedo());

            helper.PushToUndoStack(new DPropertyChangedObject(), true);
            Assert.False(helper.CanRedo());
            Assert.Null(helper.Redo());
            Assert.Equal(2, helper.UndoCount());
        }

        /// <summary>
        /// Paste raises the copy notice; with no designer listening (it leaves on unload) nothing
        /// happens.
        /// </summary>
        [Fact]
        public void CopyNoticeWithNoListenerDoesNothing()
        {
            DControlAction.NotifyDControlCopy(this, new DControlEventArgs(null, new object()));
        }
    }
}
