/*
 * Adds value to testCount, never going below zero, and signals the change on the handler. For
 * example, 30 with value -50 gives 0. With autoSpawn on, it also spawns or removes copies right
 * away.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class TestModeCountButton : CSButton<TestHandler>
{
    #region seailzed fields

    [SerializeField]
    private int value = 50;

    [SerializeField]
    private bool autoSpawn = false;

    #endregion

    #region private methods

    protected override void OnClicked()
    {
        Source.testCount = Mathf.Max(0, Source.testCount + value);
        Source.SetChanged();

        if (autoSpawn)
        {
            Source.PreserveObjectCount();
        }
    }

    #endregion
}
