/*
 * A button bound to BestPracticesManager that, when clicked, moves the shown tip forward or
 * backward according to its serialized direction.
 */
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK;
using GALDAVIA;
using GALDAVIA.Entities;
using UnityEngine;

public class BestPracticesNavigationButton : CSButton<BestPracticesManager> {

    public enum Direction {
        Next,
        Prev
    }

    //
    // Public Fields
    //
    [SerializeField]
    private Direction direction;

    //
    // Public Methods
    //

    protected override void OnClicked() {
        // Both directions wrap around at the ends of the tip list.
        switch (direction) {
            case Direction.Next:
                Source.ShowNext();
                break;
            case Direction.Prev:
                Source.ShowPrev();
                break;
        }
    }
}
