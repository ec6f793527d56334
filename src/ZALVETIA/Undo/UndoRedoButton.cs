/*
 * Two UI buttons: a click calls ChangeHistory.Undo or ChangeHistory.Redo, then clears the event
 * system's selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZALVETIA.Essentials;

namespace ZALVETIA.Undo
{
    public class UndoButton : CSButton
    {
        protected override void OnClicked()
        {
            ChangeHistory.Undo();
            // Clearing the selection stops the clicked button from staying selected after the
            // click.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public class RedoButton : CSButton
    {
        protected override void OnClicked()
        {
            ChangeHistory.Redo();
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
