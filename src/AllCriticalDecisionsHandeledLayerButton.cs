/*
 * Layer state button that makes its normal state change only when every outstanding decision has
 * been handled; otherwise it switches to tacticState.
 */
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using UnityEngine;

public class AllCriticalDecisionsHandeledLayerButton : StateButton_AdditionalDisabledStates
{
    [SerializeField]
    private LayerState tacticState;

    [Injected]
    private DecisionHandler decisionHandler;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out decisionHandler)
        );
    }

    protected override void OnClicked()
    {
        // Uses the base button's setFromStack, layer, state and pushCurrentStateToStack to choose
        // between restoring from the stack and setting a state.
        if (decisionHandler.AllOutstandingDecisionsHandled())
        {
            if (setFromStack)
            {
                Source.SetFromStack(layer);
            }
            else
            {
                Source.Set(layer, state, pushCurrentStateToStack);
            }
        }
        else
        {
            Source.Set(tacticState, false);
        }
    }
}
