/*
 * Serializable config row pairing an option group and row prefab with the platforms it is shown
 * on; OptionsManager filters these by the running platform.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using UnityEngine;

[System.Serializable]
public class OptionEntry
{
    public string optionGroup;
    public GameObject optionPrefab;
    public List<PlatformHelper.Platform> available = new List<PlatformHelper.Platform>();
}
