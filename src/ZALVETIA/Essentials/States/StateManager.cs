/*
 * Keeps named layers, each with one current string state and a history stack, and notifies
 * subscribers whenever a layer changes. Set and SetFromStack look up the layer's definition, let
 * it apply the change, and get a transition back. Only a valid transition is passed to the
 * handlers, grouped by their callback order, and SetChanged runs after that. Unknown layers are
 * logged and ignored. LayerState names one layer and state, and LayerStateTransition describes or
 * matches a change, with selectors for any state or any state but one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVETIA.Essentials.States
{
public class StateManager : InitializationBehaviour
{
#region reference scope
	public delegate void OnLayerStateChanged(LayerStateTransition transition);
	/// <summary>
	/// Handlers are grouped per order key, and SortedDictionary yields keys in ascending order, so
	/// lower LayerStateCallbackOrder values run first.
	/// </summary>
	private SortedDictionary<int, OnLayerStateChanged> _layerStateChangedDelegates = new SortedDictionary<int, OnLayerStateChanged>();
	public event OnLayerStateChanged LayerStateChanged
	{
		add
		{
			// Handlers whose target doesn't implement ILayerStateCallbackOrder, static methods
			// included since they have no target, share order -1.
			int order = -1;
			if (value.Target is ILayerStateCallbackOrder)
			{
				order = (value.Target as ILayerStateCallbackOrder).LayerStateCallbackOrder;
			}

			OnLayerStateChanged currentDelegate;
			if (!_layerStateChangedDelegates.TryGetValue(order, out currentDelegate))
			{
				_layerStateChangedDelegates.Add(order, value);
			}
			else
			{
				currentDelegate += value;
				_layerStateChangedDelegates[order] = currentDelegate;
			}
		}
		remove
		{
			int order = -1;
			if (value.Target is ILayerStateCallbackOrder)
			{
				order = (value.Target as ILayerStateCallbackOrder).LayerStateCallbackOrder;
			}

			OnLayerStateChanged currentDelegate;
			if (_layerStateChangedDelegates.TryGetValue(order, out currentDelegate))
			{
				// The key stays even when its delegate becomes null; CallLayerStateChanged skips
				// it through the null-conditional call.
				currentDelegate -= value;
				_layerStateChangedDelegates[order] = currentDelegate;
			}
		}
	}

	private void CallLayerStateChanged(LayerStateTransition transition)
	{
		// A copy is walked, so a handler may subscribe or unsubscribe while the others run.
		foreach (var keyValuePair in _layerStateChangedDelegates.ToList())
		{
			keyValuePair.Value?.Invoke(transition);
		}
	}
#endregion

	[SerializeField]
	private List<LayerDefinition> layerDefinitions;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		// Duplicates are only logged. Lookups use FirstOrDefault, so the first definition listed
		// for a layer wins.
		var duplicateLayerDefinitions = layerDefinitions.GroupBy(x => x.Layer)
				.Where(x => x.Count() > 1);
		foreach (var duplicateLayerDefinition in duplicateLayerDefinitions)
		{
			Debug.LogError($"[StateManager] Duplicate LayerDefinition for layer {duplicateLayerDefinition.Key} found!");
		}
		// Init records each serialized state as the value Reset later returns to.
		foreach (var def in layerDefinitions)
		{
			def.Init();
		}
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();
		// Reset changes only the definitions set to reset on disable, and it raises no
		// LayerStateChanged.
		foreach (var def in layerDefinitions)
		{
			def.Reset();
		}
	}

	public void Set(LayerState state, bool oldLayerToStack = false)
	{
		Set(state.Layer, state.State, oldLayerToStack);
	}

	public void SetFromStack(string layer)
	{
		if (!GetLayerDefinition(layer, out var layerDefinition))
			return;

		var transition = layerDefinition.SetFromStack();

		// An invalid transition means nothing changed, so the handlers and SetChanged are skipped.
		if (!transition.Valid)
			return;

		// This flag lets handlers tell a stack restore from a direct Set.
		transition.TransitionedFromStack = true;
		CallLayerStateChanged(transition);
		SetChanged();
	}

	public void Set(string layer, string state, bool oldStateToStack = false)
	{
		if (!GetLayerDefinition(layer, out var layerDefinition))
			return;

		var transition = layerDefinition.SetState(state, oldStateToStack);

		if (!transition.Valid)
			return;

		transition.TransitionedFromStack = false;
		CallLayerStateChanged(transition);
		SetChanged();
	}

	public string GetState(string layer)
	{
		// An unknown layer and a layer whose state is empty both yield an empty string.
		if (!GetLayerDefinition(layer, out var layerDefinition))
			return "";
		else
			return layerDefinition.State;
	}

	public string GetPreviousState(string layer)
	{
		if (!GetLayerDefinition(layer, out var layerDefinition))
			return "";
		// The top of the stack is the state pushed most recently, which SetFromStack would
		// restore.
		if (layerDefinition.Stack.Count == 0)
			return "";
		return layerDefinition.Stack.Peek();
	}

	public bool IsSet(LayerState layerState)
	{
		return IsSet(layerState, out _);
	}

	public bool IsSet(string layer, string state)
	{
		return IsSet(layer, state, out _);
	}

	public bool IsSet(LayerState layerState, out bool wasError)
	{
		return IsSet(layerState.Layer, layerState.State, out wasError);
	}

	public bool IsSet(string layer, string state, out bool wasError)
	{
		if (!GetLayerDefinition(layer, out var layerDefinition))
		{
			wasError = true;
			return false;
		}

		wasError = false;
		// A state outside the layer's allowed list is still compared, and wasError reports it.
		if (!layerDefinition.CheckIfStateIsAllowed(state, logWarning: true))
			wasError = true;

		return layerDefinition.State == state;
	}

	private bool GetLayerDefinition(string layer, out LayerDefinition layerDefinition)
	{
		layerDefinition = layerDefinitions.FirstOrDefault(x => x.Layer == layer);
		if (layerDefinition == null)
		{
			Debug.LogError($"[StateManager] Tried to get state of layer {StringHelper.Quoted(layer)} which is not defined!", this);
		}
		return layerDefinition != null;
	}
}

/// <summary>
/// Serialized per-layer settings and runtime state; the stack holds earlier states with the most
/// recent on top.
/// </summary>
[System.Serializable]
internal class LayerDefinition
{
	#region configuration

	[SerializeField]
	private string _layer = "";
	[SerializeField]
	private string _state = "";

	[SerializeField]
	private List<string> _allowedStates = new List<string>();

	[SerializeField]
	[Tooltip("Should the Stack get cleared when an empty stirng is set as new State")]
	private bool _clearStackOnEmptyStateSet = false;

	[SerializeField]
	[Tooltip("When a state is set which is already on stack then nothing gets added to stack but everything on the stack is deleted up to the set state (including set state)")]
	private bool _cropStackLoops = true;

	[SerializeField]
	[Tooltip("When true the same state can be set again and changed is called. Otherwise the SetState call is ignored")]
	private bool _allowSameStateTransitions = false;

	[SerializeField]
	[Tooltip("Will this LayerDefinition reset its state and clear its stack when StateManager gets disabled? THIS WILL NOT TRIGGER CALLBACK ONDISABLE!")]
	private bool resetOnDisable = false;
	#endregion

	public string Layer => _layer;
	public string State => _state;
	public List<string> AllowedStates => _allowedStates;
	public bool ClearStackOnEmptyStateSet => _clearStackOnEmptyStateSet;
	public bool CropStackLoops => _cropStackLoops;
	public bool AllowSameStateTransitions => _allowSameStateTransitions;
	public Stack<string> Stack { get; private set; } = new Stack<string>();

	private string startState = "";

	internal void Init()
	{
		startState = _state;
	}

	internal void Reset()
	{
		if (!resetOnDisable)
			return;
		_state = startState;
		Stack.Clear();
	}

	internal LayerStateTransition SetState(string newState, bool oldStateToStack)
	{
		// A repeat of the current state returns a default transition, which is invalid because its
		// layer is null.
		if (State == newState && !AllowSameStateTransitions) //don't do anything if the new state equal the current one
			return new LayerStateTransition();

		if (ClearStackOnEmptyStateSet && string.IsNullOrEmpty(newState))
		{
			Stack.Clear();
		}

		// Example with cropping on: with A pushed and then B on top, and C current, setting A pops
		// B and then A, which leaves the stack empty and the state A. Cropping takes precedence
		// over oldStateToStack, so C is not pushed.
		if (CropStackLoops && Stack.Contains(newState))
		{
			while (Stack.Pop() != newState) { }
		}
		else if (oldStateToStack && !string.IsNullOrEmpty(State))
		{
			Stack.Push(State);
		}

		// Created before _state changes, so StateFrom holds the old state.
		var retValue = new LayerStateTransition(Layer, _state, newState);

		_state = newState;

		// A state outside the allowed list is still set; this check only logs a warning.
		CheckIfStateIsAllowed(newState, true);

		return retValue;
	}

	public bool CheckIfStateIsAllowed(string newState, bool logWarning=true)
	{
		// An empty allowed list permits every state, and an empty or null state is always
		// permitted.
		if (_allowedStates.Count > 0 && !string.IsNullOrEmpty(newState) && !_allowedStates.Exists(x => x == newState))
		{
			Debug.LogWarning("State " + newState + " in layer " + Layer + " is not in list of allowed states");
			return false;
		}
		return true;
	}

	internal LayerStateTransition SetFromStack()
	{
		// The popped state is set without pushing the current one. With cropping on, if the same
		// state occurs again deeper in the stack, the entries down to it are popped too. An empty
		// stack sets the empty state.
		return SetState(Stack.Count == 0 ? "" : Stack.Pop(), oldStateToStack: false);
	}
}

#region transition structures
[System.Serializable]
public struct LayerState
{
	[SerializeField]
	private string _layer;
	[SerializeField]
	private string _state;

	/// <summary>
	/// "Menu:Open" yields layer Menu and state Open. Input with no colon or with more than one
	/// throws, and the parts are not trimmed.
	/// </summary>
	public static LayerState LayerState_ParseFunction(string arg)
	{
		var layerState = arg.Split(':');
		if (layerState.Length != 2)
		{
			throw new System.Exception("[LayerState:LayerState_ParseFunction] Layer state not correctly specified, needs to be in format \"LayerName:LayerState\"");
		}

		return new LayerState(layerState[0], layerState[1]);
	}

	public string Layer => _layer;
	public string State => _state;
	/// <summary>
	/// A default LayerState has a null layer and is invalid.
	/// </summary>
	public bool Valid
	{
		get { return !string.IsNullOrWhiteSpace(_layer); }
	}

	public LayerState(string layer, string state)
	{
		_layer = layer;
		_state = state;
	}

	public static bool operator ==(LayerState ls1, LayerState ls2)
	{
		return ls1.Layer == ls2.Layer && ls1.State == ls2.State;
	}

	public static bool operator !=(LayerState ls1, LayerState ls2)
	{
		return !(ls1 == ls2);
	}

	public override bool Equals(object obj)
	{
		if (obj is LayerState ls)
		{
			return ls == this;
		}
		return false;
	}
}

[System.Serializable]
public struct LayerStateTransition
{
	[SerializeField]
	private string _layer;
	[SerializeField]
	private StateSelector _stateFromSelector;
	[SerializeField]
	private string _stateFrom;
	[SerializeField]
	private StateSelector _stateToSelector;
	[SerializeField]
	private string _stateTo;

	#region properties
	public string Layer => _layer;
	public string StateFrom => _stateFrom;
	public string StateTo => _stateTo;
	public bool TransitionedFromStack { get; internal set; }
	public bool Valid
	{
		get { return !string.IsNullOrWhiteSpace(_layer); }
	}
	#endregion

	/// <summary>
	/// Specific matches one given state, Any matches every state, and AnyBut matches every state
	/// except the given one; the == operator relies on their values 0, 1 and 2.
	/// </summary>
	public enum StateSelector
	{
		Specific,
		Any,
		AnyBut
	}

	public LayerStateTransition(string layer, string stateFrom, string stateTo)
	{
		_layer = layer;
		_stateFrom = stateFrom;
		_stateTo = stateTo;
		_stateFromSelector = StateSelector.Specific;
		_stateToSelector = StateSelector.Specific;
		TransitionedFromStack = false;
	}

	public LayerStateTransition(string layer, StateSelector stateFromSelector, StateSelector stateToSelector, string stateFrom, string stateTo)
	{
		_layer = layer;
		_stateFrom = stateFrom;
		_stateTo = stateTo;
		_stateFromSelector = stateFromSelector;
		_stateToSelector = stateToSelector;
		TransitionedFromStack = false;
	}

	/// <summary>
	/// Returns a pattern for a change to the given state from any state. A blank layer logs an
	/// error and returns an invalid default.
	/// </summary>
	public static LayerStateTransition FromAnyToSpecific(LayerState specificToState)
	{
		if (string.IsNullOrWhiteSpace(specificToState.Layer))
		{
			Debug.LogError("[LayerStateTransition] Tried to create LayerStateTransition.FromAnyToSpecific from LayerState without layer set!");
			return new LayerStateTransition();
		}
		return new LayerStateTransition(specificToState.Layer, StateSelector.Any, StateSelector.Specific, "", specificToState.State);
	}

	public static LayerStateTransition FromAnyToAnyBut(LayerState anyButState)
	{
		if (string.IsNullOrWhiteSpace(anyButState.Layer))
		{
			Debug.LogError("[LayerStateTransition] Tried to create LayerStateTransition.FromAnyToAnyBut from LayerState without layer set!");
			return new LayerStateTransition();
		}
		return new LayerStateTransition(anyButState.Layer, StateSelector.Any, StateSelector.AnyBut, "", anyButState.State);
	}

	/// <summary>
	/// Compares as patterns, once for the from side and once for the to side. Equal selectors match
	/// when they are Any or when the strings are equal. Specific with Any (sum 1) always matches,
	/// and any pairing with AnyBut matches when the strings differ. For example,
	/// FromAnyToAnyBut(Menu:Open) equals a Specific change from Closed to Help, because Any meets
	/// Specific and AnyBut Open meets Help. TransitionedFromStack is ignored.
	/// </summary>
	public static bool operator ==(LayerStateTransition transition1, LayerStateTransition transition2)
	{
		if (transition1._layer != transition2._layer) return false;

		bool stateFromEquals;
		if (transition1._stateFromSelector == transition2._stateFromSelector)
			stateFromEquals = transition1._stateFromSelector == StateSelector.Any || transition1._stateFrom == transition2._stateFrom;
		else if ((int)transition1._stateFromSelector + (int)transition2._stateFromSelector == 1)
			stateFromEquals = true;
		else
			stateFromEquals  = transition1._stateFrom != transition2._stateFrom;

		if (!stateFromEquals) return false;

		bool stateToEquals;
		if (transition1._stateToSelector == transition2._stateToSelector)
			stateToEquals =  transition1._stateToSelector == StateSelector.Any || transition1._stateTo == transition2._stateTo;
		else if ((int)transition1._stateToSelector + (int)transition2._stateToSelector == 1)
			stateToEquals = true;
		else
			stateToEquals = transition1._stateTo != transition2._stateTo;

		return stateToEquals;
	}

	public static bool operator !=(LayerStateTransition transition1, LayerStateTransition transition2)
	{
		return !(transition1 == transition2);
	}

	public override bool Equals(object obj)
	{
		if (obj is LayerStateTransition lst)
		{
			return lst == this;
		}
		return false;
	}
}
#endregion
}
