/*
 * Base class for one row of the options screen. Once the options manager resolves, it subscribes
 * to the manager's apply and cancel events, and it unsubscribes on destroy. Each event reaches the
 * subclass's ApplyOption or CancelOption only when SomethingToApply reports a difference between
 * the shown and stored value. On every enable, SetValueFromProfile reloads the shown value from
 * the stored one.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using UnityEngine;

[CheatGuiExtendedComponentTitle]
public abstract class AOptionEntry : ZALVETIA.Essentials.InitializationBehaviour
{
    [SerializeField]
    protected string _fieldNameLokaString;
    [Injected] protected OptionsManager optionsManager;

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out optionsManager, null, false, true, false));
        optionsManager.OnCancelOptions += OnCancelOptions;
        optionsManager.OnApplyOptions += OnApplyOptions;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        optionsManager.OnCancelOptions -= OnCancelOptions;
        optionsManager.OnApplyOptions -= OnApplyOptions;
    }

    /// <summary>
    /// Cancel runs CancelOption on an entry with pending changes, so nothing is written through.
    /// </summary>
    private void OnCancelOptions()
    {
        if (SomethingToApply())
            CancelOption();
    }

    private void OnApplyOptions()
    {
        if (SomethingToApply())
            ApplyOption();
    }

    protected abstract void ApplyOption();

    protected abstract void SetValueFromProfile();

    protected abstract void CancelOption();

    public abstract bool SomethingToApply();

    /// <summary>
    /// Property wrapper so the cheat GUI attribute can show the method's result.
    /// </summary>
    [CheatGuiDisplayable(false, true, true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    public string FieldNameLokaString
    {
        get { return _fieldNameLokaString; }
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        SetValueFromProfile();
    }
}
