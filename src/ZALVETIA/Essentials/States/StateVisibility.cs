/*
 * Shows or hides this object by evaluating a logical expression of layer states whenever
 * OnServiceChanged runs. The expression parser turns each "Layer:State" term into a LayerState and
 * asks the StateManager whether it is set. Unknown layers and states outside a layer's allowed
 * list come back as errors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials.States
{
public class StateVisibility : Visibility
{
	[SerializeField]
	[Tooltip("Expression that defines the visibility depending on the states/layers e.g. LayerName:StateName & LayerName2:StateName2")]
	[TextArea]
	private string visibilityCondition;
	[SerializeField]
	[Tooltip("Tries to evaluate the visibilityCondition to see if it a valid expression. Done during Awake and only in the Unity Editor for debugging purposes")]
	private bool checkIfConditionIsValid = true;

	[Injected]
	private StateManager stateManager;
	[SerializeField]
	private string stateManagerName;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
						base.AwakeEx(),
						this.GetService(out stateManager, stateManagerName, false, true, true));

		if (checkIfConditionIsValid && Application.isEditor) //throws error if condition cannot be evaluated with !!True!! - use this to actually find out if in version that is in use the expression is valid
		{
			EvaluateVisibility();
		}
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		CheckNewVisibility();
	}

	/// <summary>
	/// A failed evaluation is logged and counts as hidden.
	/// </summary>
	private bool EvaluateVisibility()
	{
		if (LogicalExpressionParser<LayerState>.EvaluateExpression(visibilityCondition, LayerState.LayerState_ParseFunction, LayerState_EvalFunction, out var retValue))
			return retValue;
		else
		{
			Debug.LogError($"Failed to evaluate state expression '{visibilityCondition}' on GameObject " + gameObject.name, gameObject);
			return false;
		}
	}

	/// <summary>
	/// An exception thrown during evaluation is logged and SetVisible is skipped, so the object
	/// keeps its previous visibility.
	/// </summary>
	private void CheckNewVisibility()
	{
		try
		{
			SetVisible(EvaluateVisibility());
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString() + " GameObject:" + gameObject.name, gameObject);
		}
	}

	/// <summary>
	/// wasError passes IsSet's error flag to the parser along with the result.
	/// </summary>
	private LogicalExpressionEvalFunctionOutput LayerState_EvalFunction(LayerState arg)
	{
		var res = stateManager.IsSet(arg, out var wasError);
		return new LogicalExpressionEvalFunctionOutput()
		{
			retValue = res,
			wasError = wasError
		};
	}
}
}
