using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ZALVETIA.Essentials.States
{
    /// <inheritdoc/>
    /// <summary>
    /// Changes State of the StateManager. If set to disable on state reached the Button will be set non-interactable.
    /// </summary>
    public class StateButton : CSButton<StateManager>
    {

        #region Editor-Fields
        /// <summary>
        /// Layer that is responsible for given state
        /// </summary>
        [SerializeField]
        protected string layer = "";

        /// <summary>
        /// State that should be set on click
        /// </summary>
        [SerializeField]
        protected string state = "";

        /// <summary>
        /// Should the state be set from the layer stack instead of using the fiven layer and state? (This is used i.e. for going back a menu)
        /// </summary>
        [SerializeField, FormerlySerializedAs("stateFromStack")]
        protected bool setFromStack = false;

        /// <summary>
        /// If true (and if <see cref="setFromStack"/> is set to false), the current state will be put on top of the layer-stack.
        /// </summary>
        [SerializeField, FormerlySerializedAs("addOldLayerToStack")]
        protected bool pushCurrentStateToStack = false;
        
        /// <summary>
        /// Should the Button get disabled when given state is set? Note: Doesn't work when "Set From Stack" is checked
        /// </summary>
        [SerializeField, Tooltip("Should the Button get disabled when given state is set? Note: Doesn't work when \"Set From Stack\" is checked")]
        protected bool disabledWhenStateSet = false;
        #endregion

        protected InteractabilityHandler interactabilityHandler;
        
        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            
            // Disabling makes no sense with the stack, since the target state is not known ahead
            // of time.
            if (disabledWhenStateSet && !setFromStack)
            {
                if (interactabilityHandler == null)
                {
                    interactabilityHandler = GetComponent<InteractabilityHandler>();
                    if (interactabilityHandler == null)
                    {
                        interactabilityHandler = gameObject.AddComponent<InteractabilityHandler>();
                    }
                }
                // Reevaluated on each StateManager change, so the button becomes clickable again
                // once its state is left.
                interactabilityHandler.SetInteractable(this, !Source.IsSet(layer, state));
            }
        }

        /// <summary>
        /// Method that is called on Button-press - changes state
        /// </summary>
        protected override void OnClicked()
        {
            if (setFromStack)
            {
                // Going back uses only the layer; the state field is ignored here.
                Source.SetFromStack(layer);
            }
            else
            {
                // The third argument pushes the current state onto the layer stack before
                // switching.
                Source.Set(layer, state, pushCurrentStateToStack);
            }
        }
    }
}
