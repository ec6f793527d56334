/*
 * Serializable list of weighted music items that is turned into a probability list once and then
 * used for weighted random picks.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials.Math;

[Serializable]
public class LevelMusicPacket
{
    [Serializable]
    public class MusicProbability
    {
        public string audioItem;
        public float probability;
    }

    public int startLevel;
    public int endLevel;
    public List<MusicProbability> audioItems;
    private ProbabilityList<string> probabilityList;
    public bool IsInitialized => probabilityList != null;

    public void InitializeProbabilityList()
    {
        // Builds the list only once, so later edits to audioItems are not reflected.
        if (IsInitialized)
        {
            return;
        }

        probabilityList = new ProbabilityList<string>(this.audioItems.Count);
        for (int i = 0; i < audioItems.Count; i++)
        {
            var item = audioItems[i];
            probabilityList.Add(item.audioItem, item.probability);
        }
    }

    /// <summary>
    /// Requires InitializeProbabilityList to have run first; before that, probabilityList is null.
    /// </summary>
    public string GetRandomElement()
    {
        return probabilityList.GetRandomElement();
    }
}
