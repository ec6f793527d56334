using System.Collections;
using CS.AudioToolkit;
using ZALVETIA.Essentials;
using ZALVETIA.GamersNetwork;
using UnityEngine;

public class AchievementSoundPlayer : InitializationBehaviour
{
    /// <summary>
    /// The handler is never removed, so the static event keeps a reference to this component.
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        Achievement.AchievementFirstTimeAchieved += OnAchievementFirstTimeAchieved;
        return base.AwakeEx();
    }

    private void OnAchievementFirstTimeAchieved()
    {
        AudioController.Play("AchievementUnlocked");
    }
} 
