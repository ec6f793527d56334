/*
 * A cursor snapper that, while a selected waypoint is bound and any of its listed layer states is
 * set, snaps to that waypoint's position. AwakeEx fetches the waypoint binding by the serialized
 * name alongside the base services, and both Active and TrySnapToElement read that binding, so
 * AwakeEx has to finish first.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using UnityEngine;
using ZALVETIA.GameSDK;

public class SelectedWaypointCursorSnapper : ACursorSnapper {

    [SerializeField]
    private List<LayerState> activeInLayerStates;
    [Injected]
    private RootBinding<GALDAVIA.TacticalMode.Waypoint> selectedWaypointBinding;
    [SerializeField]
    private string selectedWaypointBindingName;

    /// <summary>
    /// stateManager comes from the base class; an empty layer list makes Exists false, so the
    /// snapper is then never active.
    /// </summary>
    public override bool Active { get { return selectedWaypointBinding.IsBound && activeInLayerStates.Exists(x => stateManager.IsSet(x)); } }


    //
    // Unity Callbacks
    //
    protected override System.Collections.IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll( 
            base.AwakeEx(), 
            GetService(out selectedWaypointBinding, selectedWaypointBindingName)
        );       
    }

    //
    // Public Methods
    //
    public override bool TrySnapToElement(Camera viewCamera, 
        Vector2 cursorPosition_SS, 
        Vector2 cursorPosition_PS, 
        float selectionRadius_SS, 
        out Vector2 selectedElementPosition_PS,
        out ISelectableElement selectableElement) 
    {

        selectableElement = null;
        // The cursor position and radius are ignored: the result is the waypoint's world position
        // cut down to x and y, with no selectable element.
        selectedElementPosition_PS = selectedWaypointBinding.Data.gameObject.transform.position;

        return true;
    }
}
