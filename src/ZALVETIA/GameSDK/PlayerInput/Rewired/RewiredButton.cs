/*
 * Wraps a Unity UI Button: clicks raise Perfomed, and performing through input invokes onClick,
 * which raises Perfomed through the same listener.
 */
namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredButton : RewiredSelectable
{
	public UnityEngine.UI.Button Button => Selectable as UnityEngine.UI.Button;

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		Button.onClick.AddListener(InvokePerformed);
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		Button.onClick.RemoveListener(InvokePerformed);
	}

	protected override void _Perform()
	{
		if (!Performable)
			return;

		Button.onClick?.Invoke();
	}
}
}
