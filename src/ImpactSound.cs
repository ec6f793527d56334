/*
 * Plays an impact sound for each collision, picked by the average normal impulse of its contacts
 * and played at their average point.
 */
using System.Collections.Generic;
using CS.AudioToolkit;
using UnityEngine;

public class ImpactSound : MonoBehaviour
{
    [SerializeField]
    private List<ThresholdAudioItem> impactAudioItems = new List<ThresholdAudioItem>();

    bool debugLog;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Contact points and impulses are averaged; for example, two contacts with impulses 2 and
        // 4 give 3.
        int count = collision.contactCount;
        var collisionPoint = new Vector2(0.0f, 0.0f);
        float collisionImpulse = 0.0f;
        for (int i = 0; i < count; i++)
        {
            var contact = collision.GetContact(i);
            collisionPoint += contact.point;
            collisionImpulse += contact.normalImpulse;
        }
        collisionPoint /= count;
        collisionImpulse /= count;

        TryPlayItem(impactAudioItems, collisionImpulse, collisionPoint, this, debugLog);
    }

    /// <summary>
    /// Returns true when a sound played. It scans from the end, so the last entry in list order
    /// whose threshold the impulse reaches is played, and an impulse below every threshold plays
    /// nothing.
    /// </summary>
    public static bool TryPlayItem(List<ThresholdAudioItem> items, float impulse, Vector2 position, Object debugReference, bool debugLog)
    {
        for (int i = items.Count - 1; i >= 0; i--)
        {
            ThresholdAudioItem item = items[i];
            if (impulse >= item.threshold)
            {
                AudioController.Play(item.audioItem, position, null);
                return true;
            }
        }
        return false;
    }

    [System.Serializable]
    public struct ThresholdAudioItem
    {
        [Tooltip("Impulse threshold")]
        public float threshold;
        public string audioItem;
    }
}
