/*
 * Spawns a prefab in response to scene events, picking the prefab whose configured event id
 * matches and placing it at the event's world position under the event's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK
{
    public class EventObjectSpawner_Generic : SceneEventListener_Base
    {
        [Serializable]
        public class SpawnObjectMapping
        {
            [SerializeField] private string eventID;
            [SerializeField] private GameObject _prefab;

            public string EventID => eventID;
            public GameObject Prefab => _prefab;
        }

        [SerializeField] private List<SpawnObjectMapping> spawnConfig = new List<SpawnObjectMapping>();

        protected override void HandleEvent(string eventId, Vector3 position_WS, Transform parent)
        {
            if(string.IsNullOrWhiteSpace(eventId)) return;
            // Only the first mapping with an equal id is used; an id with no mapping, or a mapping
            // without a prefab, spawns nothing.
            SpawnObjectMapping config = spawnConfig.FirstOrDefault(x => x.EventID == eventId);
            if(config == null || config.Prefab == null) return;
            using (Initializer.Lock())
            {
                GameObject instance = GameObjectHelper.Instantiate(config.Prefab, parent);
                instance.transform.position = position_WS;
            }
        }
    }
}
