using System;
using UnityEngine;

/// <summary>
/// One level of the game as LevelsManager lists it: its number, counted over all packages from 1,
/// and the localization keys of its name and description.
/// </summary>
[Serializable]
public class Level
{
    #region serialized fields

    [SerializeField]
    private int levelNumber = 1;

    [SerializeField]
    private string levelNameLokaKey = "";

    [SerializeField]
    private string levelDescriptionLokaKey = "";

    #endregion

    #region properties

    public int LevelNumber => levelNumber;

    public string LevelNameLokaKey => levelNameLokaKey;

    public string LevelDescriptionLokaKey => levelDescriptionLokaKey;

    #endregion
}
