/*
 * Tests the static ChangeHistory with a command that sets one list slot and returns its inverse,
 * which the history keeps for undo and redo. The constructor clears the history before each test,
 * because xUnit builds a new instance per test while the history is static. The tests cover
 * recording, undo, redo, dropping the redo history, the Changed and WillUndoRedo events, groups
 * undone in one step, and commands performed under Lock going unrecorded.
 */
using System.Collections.Generic;
using Xunit;
using ZALVETIA.Undo;

namespace Game.Tests
{
    public class ChangeHistoryTests
    {
        // Sets one slot of a list and returns the command that sets the old value back.
        private class SetValueCommand : IChangeHistoryCommand
        {
            private readonly List<int> target;
            private readonly int index;
            private readonly int value;

            public SetValueCommand(List<int> target, int index, int value)
            {
                this.target = target;
                this.index = index;
                this.value = value;
            }

            public int GroupIndex { get; set; }

            public IChangeHistoryCommand Perform()
            {
                // Null means nothing changed; PerformCommand then returns false and records
                // nothing, as asserted below.
                if (target[index] == value)
                    return null;
                // The inverse must capture the old value before the next line overwrites it.
                var inverse = new SetValueCommand(target, index, target[index]);
                target[index] = value;
                return inverse;
            }
        }

        public ChangeHistoryTests() => ChangeHistory.ClearHistory();

        [Fact]
        public void UndoAndRedoSingleCommands()
        {
            var values = new List<int> { 0, 0 };
            int changed = 0, willUndoRedo = 0;
            void OnChanged() => changed++;
            void OnWillUndoRedo() => willUndoRedo++;
            ChangeHistory.Changed += OnChanged;
            ChangeHistory.WillUndoRedo += OnWillUndoRedo;
            // The handlers are static subscriptions, so finally removes them even when an
            // assertion fails.
            try
            {
                Assert.True(ChangeHistory.PerformCommand(new SetValueCommand(values, 0, 1), true));
                Assert.True(ChangeHistory.PerformCommand(new SetValueCommand(values, 0, 2), true));
                // A command that does nothing is not recorded.
                Assert.False(ChangeHistory.PerformCommand(new SetValueCommand(values, 0, 2), true));
                Assert.True(ChangeHistory.CanUndo);
                Assert.False(ChangeHistory.CanRedo);

                ChangeHistory.Undo();
                Assert.Equal(1, values[0]);
                ChangeHistory.Undo();
                Assert.Equal(0, values[0]);
                Assert.False(ChangeHistory.CanUndo);
                Assert.True(ChangeHistory.CanRedo);

                ChangeHistory.Redo();
                Assert.Equal(1, values[0]);

                // A new recorded command drops the redo history.
                ChangeHistory.PerformCommand(new SetValueCommand(values, 1, 5), true);
                Assert.False(ChangeHistory.CanRedo);
                // WillUndoRedo is 3 for two undos plus one redo. Changed is 6 for two recorded
                // performs, two undos, one redo and the last perform, so the command that changed
                // nothing raised no Changed.
                Assert.Equal(3, willUndoRedo);
                Assert.Equal(6, changed);

                ChangeHistory.ClearHistory();
                Assert.False(ChangeHistory.CanUndo);
            }
            finally
            {
                ChangeHistory.Changed -= OnChanged;
                ChangeHistory.WillUndoRedo -= OnWillUndoRedo;
            }
        }

        [Fact]
        public void GroupIsUndoneAtOnceAndLockedCommandsAreNotRecorded()
        {
            var values = new List<int> { 0, 0, 0 };
            ChangeHistory.PerformCommand(new SetValueCommand(values, 0, 1), true);

            var group = ChangeHistory.BeginUndoGroup();
            ChangeHistory.PerformCommand(new SetValueCommand(values, 1, 1), true);
            ChangeHistory.PerformCommand(new SetValueCommand(values, 2, 1), true);
            ChangeHistory.EndUndoGroup(group);

            // One Undo reverts both grouped commands, while slot 0's earlier ungrouped change
            // stays.
            ChangeHistory.Undo();
            Assert.Equal(new[] { 1, 0, 0 }, values);
            ChangeHistory.Redo();
            Assert.Equal(new[] { 1, 1, 1 }, values);

            using (ChangeHistory.Lock())
                ChangeHistory.PerformCommand(new SetValueCommand(values, 0, 7), true);
            Assert.Equal(7, values[0]);

            // The lock is released: the next command is recorded again, the locked one never was.
            ChangeHistory.PerformCommand(new SetValueCommand(values, 1, 9), true);
            // Trace: after the redo the list is {1,1,1}. The locked command gives {7,1,1} and
            // setting slot 1 gives {7,9,1}. The first Undo gives {7,1,1} and the second undoes the
            // group, giving {7,0,0}.
            ChangeHistory.Undo();
            ChangeHistory.Undo();
            Assert.Equal(new[] { 7, 0, 0 }, values);
        }
    }
}
