/*
 * On click, restarts the TestHandler run using its next selected mode.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class StartTestButton : CSButton<TestHandler>
{
    #region private methods

    protected override void OnClicked()
    {
        Source.Restart();
    }

    #endregion
}
