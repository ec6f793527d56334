using System.Collections;
using CS.AudioToolkit;
using ZALVETIA.Essentials;
using ZALVETIA.GamersNetwork;
using UnityEngine;

public class AchievementSoundPlayer : InitializationBehaviour
{
    /// <summary>
    /// The handler is removed again on destroy, so the static event keeps no destroyed component.
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        Achievement.AchievementFirstTimeAchieved += OnAchievementFirstTimeAchieved;
        return base.AwakeEx();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        Achievement.AchievementFirstTimeAchieved -= OnAchievementFirstTimeAchieved;
    }

    private void OnAchievementFirstTimeAchieved()
    {
        AudioController.Play("AchievementUnlocked");
    }
} 
