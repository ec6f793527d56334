/*
 * Displays the TestHandler's testCount as text.
 */
using UnityEngine;

public class TestCountText : UITextLegacy<TestHandler>
{
    #region protected methods

    protected override string GetText(TestHandler service)
    {
        return Source.testCount.ToString();
    }

    #endregion
}
