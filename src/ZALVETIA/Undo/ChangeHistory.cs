/*
 * Keeps global undo and redo stacks of commands whose Perform runs the change and returns the
 * inverse command. PerformCommand runs a command and records its inverse, stamped with the current
 * group id. Undo and Redo run every entry that shares the top entry's id and move the results to
 * the other stack. Lock/Unlock suspend recording, and group handles let nested commands share one
 * id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Undo {

    public static class ChangeHistory {

        /// <summary>
        /// Raised before any entry is reverted, and only when the stack being popped is non-empty.
        /// </summary>
        public static event Action WillUndoRedo;
        public static event Action Changed;

        public static bool CanUndo => undoStack.Count > 0;
        public static bool CanRedo => redoStack.Count > 0;

        private static Stack<IChangeHistoryCommand> undoStack = new Stack<IChangeHistoryCommand>();
        private static Stack<IChangeHistoryCommand> redoStack = new Stack<IChangeHistoryCommand>();

        private static bool AllowSubCommands = true;
        /// <summary>
        /// While above zero, commands still run and raise Changed but are not recorded.
        /// </summary>
        private static int lockCount = 0;
        /// <summary>
        /// Id stamped on the next recorded entry; it advances after a recorded command outside a
        /// group, or after a group that recorded something.
        /// </summary>
        private static int UndoGroupingId = 0;
        private static bool ShouldGroup;
        private static bool SomethingAddedToGroup;

        public static UnlockOnDispose Lock() {
            lockCount++;
            // Disposing the returned value calls Unlock once.
            return default;
        }

        public static void Unlock() {
            if (lockCount > 0)
                lockCount--;
        }

        public static void ClearHistory() {
            undoStack.Clear();
            redoStack.Clear();
            Changed?.Invoke();
        }

        public static UndoGroupHandle BeginUndoGroup() {

            // A nested begin returns an invalid default handle whose Dispose does nothing, so
            // inner commands join the outer group.
            if (ShouldGroup)
                return default;

            SomethingAddedToGroup = false;
            ShouldGroup = true;

            return new UndoGroupHandle(UndoGroupingId);
        }

        public static void EndUndoGroup(UndoGroupHandle groupHandle) {

            if (!ShouldGroup || !groupHandle.IsValid || groupHandle.GroupId != UndoGroupingId)
                return;

            ShouldGroup = false;

            // A group that recorded nothing leaves the id unchanged, so no id is wasted.
            if (SomethingAddedToGroup)
                UndoGroupingId++;
        }

        public static bool PerformCommand<T>(T command, bool addToUndoStack, bool groupPossibleSubCommands = true) where T : IChangeHistoryCommand
            => PerformCommand<T>(command, out _, addToUndoStack, groupPossibleSubCommands);

        public static bool PerformCommand<T>(T command, out T returnCommand, bool addToUndoStack, bool groupPossibleSubCommands = true) where T : IChangeHistoryCommand {

            // Avoid recursive calls.
            if (!AllowSubCommands) {
                // Commands started during Undo or Redo are refused and report false.
                returnCommand = default;
                return false;
            }

            var groupHandle = default(UndoGroupHandle);

            try {

                if (addToUndoStack && groupPossibleSubCommands)
                    groupHandle = BeginUndoGroup();

                // The returned inverse is what gets recorded; null means nothing was done and the
                // call reports false.
                var perform = command.Perform();

                if (perform == null) {
                    returnCommand = default;
                    return false;
                }

                if (lockCount == 0 && addToUndoStack) {
                    SomethingAddedToGroup = true;
                    perform.GroupIndex = UndoGroupingId;
                    undoStack.Push(perform);
                    // Recording a new change makes any pending redo entries invalid.
                    redoStack.Clear();
                    if (!ShouldGroup)
                        UndoGroupingId++;
                }

                Changed?.Invoke();

                // The caller gets back the command it passed in, not the recorded inverse.
                returnCommand = command;
            } finally {
                // Runs even if Perform throws, so grouping is not left switched on.
                groupHandle.Dispose();
            }

            return true;
        }

        public static void Undo() {

            int currentGroupId = -1;

            if (undoStack.Count > 0)
                WillUndoRedo?.Invoke();

            // Avoid recursive calls.
            AllowSubCommands = false;
            // Example: with GroupIndex values 4, 5, 5 from bottom to top, both entries with id 5
            // are reverted and the one with id 4 stays.
            while (undoStack.Count > 0 && (currentGroupId == -1 || undoStack.Peek().GroupIndex == currentGroupId)) {
                var edit = undoStack.Pop();
                currentGroupId = edit.GroupIndex;
                var reverted = edit.Perform();
                // Keeping the id lets Redo replay the same entries as one group.
                reverted.GroupIndex = currentGroupId;
                redoStack.Push(reverted);
            }
            AllowSubCommands = true;

            Changed?.Invoke();
        }

        public static void Redo() {

            int currentGroupId = -1;

            if (redoStack.Count > 0)
                WillUndoRedo?.Invoke();

            // Avoid recursive calls.
            AllowSubCommands = false;
            while (redoStack.Count > 0 && (currentGroupId == -1 || redoStack.Peek().GroupIndex == currentGroupId)) {
                var edit = redoStack.Pop();
                currentGroupId = edit.GroupIndex;
                var reverted = edit.Perform();
                reverted.GroupIndex = currentGroupId;
                undoStack.Push(reverted);
            }
            AllowSubCommands = true;

            Changed?.Invoke();
        }

        /// <summary>
        /// Returned by Lock so that a using block undoes one lock.
        /// </summary>
        public struct UnlockOnDispose : IDisposable {

            private bool _isDisposed;

            public void Dispose() {
                if (!_isDisposed) {
                    _isDisposed = true;
                    ChangeHistory.Unlock();
                }
            }
        }

        /// <summary>
        /// Only a handle built with a group id is valid; EndUndoGroup also checks that the id is
        /// still current.
        /// </summary>
        public struct UndoGroupHandle : IDisposable {

            private bool _isDisposed;

            public int GroupId { get; private set; }
            public bool IsValid { get; private set; }

            public UndoGroupHandle(int groupId) {
                _isDisposed = false;
                IsValid = true;
                GroupId = groupId;
            }

            public void Dispose() {
                if (!_isDisposed) {
                    _isDisposed = true;
                    if (IsValid)
                        ChangeHistory.EndUndoGroup(this);
                }
            }
        }
    }
}
