/*
 * Builds a page indicator from the manager's current tip index and tip count, showing either
 * number on its own or both together.
 */
using ZALVETIA.Essentials;
using UnityEngine;

public class BestPracticesPageText : UIText<BestPracticesManager> {

    public enum Format {
        Current,
        Available,
        CurrentAndAvailable
    }

    [SerializeField]
    private Format format = Format.CurrentAndAvailable;

    //
    // Public Methods
    //

    protected override string GetText() {
        switch (format) {
            case Format.Current:
                return (Source.CurrentBPIdx + 1).ToString();
            case Format.Available:
                return Source.BPCount.ToString();
            case Format.CurrentAndAvailable:
                // The zero-based index is shifted by one for display, so index 1 of 4 tips reads
                // "2 / 4".
                return string.Format("{0} / {1}", Source.CurrentBPIdx + 1, Source.BPCount);
            default:
                return "";
        }
    }
}
