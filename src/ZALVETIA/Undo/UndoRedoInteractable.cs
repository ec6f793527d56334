/*
 * While enabled, this listens to ChangeHistory.Changed and sets interactability from CanUndo or
 * CanRedo, as chosen by undoRedo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALVETIA.Undo
{
    public class UndoRedoInteractable : Essentials.Interactability
    {
        public enum UndoRedo
        {
            undo, redo
        }

        public UndoRedo undoRedo;

        protected override void OnEnableEx()
        {
            base.OnEnableEx();

            ChangeHistory.Changed += ChangeHistory_Changed;
            // Called once now so the state is right on enable, without waiting for the next
            // change.
            ChangeHistory_Changed();
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();

            // Pairs with the subscription in OnEnableEx, so repeated enables never stack duplicate
            // handlers.
            ChangeHistory.Changed -= ChangeHistory_Changed;
        }

        private void ChangeHistory_Changed()
        {
            OnServiceChanged();
            SetInteractable(undoRedo == UndoRedo.undo ? ChangeHistory.CanUndo : ChangeHistory.CanRedo);
        }
    }
}
