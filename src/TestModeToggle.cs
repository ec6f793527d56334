/*
 * Links a UI Toggle to a test mode. When the toggle turns on, it writes testMode into
 * TestHandler.NextStartTestMode, which takes effect at the next Restart. The value-changed
 * listener is added on enable and removed on disable. The Toggle is fetched in AwakeEx after the
 * TestHandler service is obtained.
 */
using ZALVETIA.Essentials;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestModeToggle : InitializationBehaviour
{
    #region references

    [SerializeField]
    public TestHandler.TestMode testMode;

    [Injected]
    private TestHandler testHandler;
    private Toggle toggle;

    #endregion

    #region unity methods

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll
        (
            base.AwakeEx(),
            GetService<TestHandler>(out testHandler)
        );

        // Needs a Toggle on the same GameObject; the OnEnableEx and OnDisableEx listener calls use
        // this reference.
        toggle = GetComponent<Toggle>();
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        toggle.onValueChanged.AddListener(ToggleValueChanged);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        toggle.onValueChanged.RemoveListener(ToggleValueChanged);
    }

    #endregion

    #region private methods

    private void ToggleValueChanged(bool isOn)
    {
        // Turning off is ignored, so when toggles share a group only the one being switched on
        // writes the mode.
        if (!isOn)
        {
            return;
        }

        testHandler.NextStartTestMode = testMode;
    }

    #endregion
}
