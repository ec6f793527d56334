using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using UnityEngine;

namespace ZALVETIA.GameSDK
{
    /// <summary>
    /// Pulls the cursor onto an element while Active; positions are given in screen space (SS) and
    /// in the play space (PS).
    /// </summary>
    public abstract class ACursorSnapper : InitializationBehaviour
    {
        [Injected]
        protected StateManager stateManager;

        public abstract bool Active { get; }

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out stateManager));
        }

        /// <summary>
        /// True when an element within selectionRadius_SS of the cursor was found; gives its play
        /// space position and the element.
        /// </summary>
        public abstract bool TrySnapToElement(Camera viewCamera, Vector2 cursorPosition_SS, Vector2 cursorPosition_PS, float selectionRadius_SS,
            out Vector2 selectedElementPosition_PS, out ISelectableElement selectableElement);
    }
}
