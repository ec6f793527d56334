/*
 * Keeps the tips available for the selected level and stores which tip is shown as a named value
 * in a StateManager layer. When services change it filters the serialized list by level threshold,
 * then falls back to the first filtered tip if the stored name is not among them. ShowNext and
 * ShowPrev step cyclically through the filtered list, write the chosen name to the state layer and
 * call SetChanged. The index and count properties read the same filtered sequence.
 */
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using ZALVETIA.GameSDK;
using GALDAVIA;
using System;
using System.Linq;
using UnityEngine;

public class BestPracticesManager : SingletonInitializationBehaviour<BestPracticesManager> {

    [SerializeField]
    private string layerName = "BestPractices";
    [SerializeField]
    private System.Collections.Generic.List<BestPractice> bestPractices;

    [Serializable]
    public class BestPractice {

        public string Name { get { return _name; } }
        public int LevelThreshold { get { return _levelThreshold; } }

        [SerializeField]
        private string _name = "";
        [SerializeField]
        private int _levelThreshold = -1;

    }

    [Injected] private IBinding<Level> selectedLevelBinding;
    [Injected] private StateManager stateManager;

    private System.Collections.Generic.IEnumerable<BestPractice> currentBestPractices;

    //
    // Unity Callbacks
    //

    protected override IEnumerable AwakeEx() {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out stateManager),
            GetService(out selectedLevelBinding)
        );
    }

    protected override void OnServiceChanged() {
        base.OnServiceChanged();
        // Where is deferred, so the level number is read again each time the sequence is
        // enumerated, not just here. Example: thresholds -1, 2 and 5 at level 3 keep the first two
        // tips.
        currentBestPractices = bestPractices.Where(x => x.LevelThreshold == -1 || x.LevelThreshold <= selectedLevelBinding.Data.LevelNumber);

        // When the stored name matches no unlocked tip, fall back to the first one (none when the
        // level unlocks no tip).
        if (GetCurrentSetBP() == null) {
            ShowNext();
        }
    }

    //
    // Public Methods
    //

    private BestPractice GetCurrentSetBP() {
        var currentSetState = stateManager.GetState(layerName);
        // An unset or blank state yields null, which the callers below treat as no current tip.
        if (!string.IsNullOrWhiteSpace(currentSetState)) {
            return currentBestPractices.FirstOrDefault(x => x.Name == currentSetState);
        }
        return null;
    }

    public int CurrentBPIdx {
        get {
            // The predicate calls GetCurrentSetBP for every element, re-reading the state each
            // time, and compares tips by reference.
            return currentBestPractices.IndexOf(x => x == GetCurrentSetBP());
        }
    }

    public int BPCount {
        get {
            return currentBestPractices.Count();
        }
    }

    public void ShowNext() {
        var current = GetCurrentSetBP();
        // BPCount is only used when a current tip was found, so the filtered list is non-empty and
        // the modulo never divides by zero. Example: with 3 tips and the current one at index 2,
        // (2 + 1) % 3 wraps to 0.
        var nextBP = current == null ? currentBestPractices.FirstOrDefault() : currentBestPractices.ElementAt((currentBestPractices.IndexOf(x => x == current) + 1) % BPCount);
        Show(nextBP);
    }


    public void ShowPrev() {
        var current = GetCurrentSetBP();
        // Adding BPCount before the modulo keeps the index non-negative: at index 0 of 3 tips, (0
        // - 1 + 3) % 3 gives 2.
        var prevBP = current == null ? currentBestPractices.FirstOrDefault() : currentBestPractices.ElementAt((currentBestPractices.IndexOf(x => x == current) - 1 + BPCount) % BPCount);
        Show(prevBP);
    }

    //
    // Private Methods
    //

    private void Show(BestPractice bestPractice) {
        // A null tip, which comes from an empty filtered list, leaves the state and the changed
        // flag untouched.
        if (bestPractice == null) return;
        stateManager.Set(layerName, bestPractice.Name);
        SetChanged();
    }
}
