using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.Serializer;
using UnityEngine;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// A playable character of the level: which waypoint actions it is skilled for. Registers with
    /// the CharacterRegistry while enabled; referenced by id from saved decisions.
    /// </summary>
    [SerializeWithScene]
    public class Character : MonoBehaviour, ISerializableReference
    {
        [SerializeField]
        private List<AWaypointAction.WaypointActionType> skills = new List<AWaypointAction.WaypointActionType>();

        [SerializeDataWithScene(99)]
        public int RefID { get; set; }

        public bool IsSkilled(AWaypointAction.WaypointActionType actionType)
        {
            return skills.Contains(actionType);
        }

        private void OnEnable()
        {
            SingletonInitializationBehaviour<CharacterRegistry>.instance.Register(this);
        }

        private void OnDisable()
        {
            if (SingletonInitializationBehaviour<CharacterRegistry>.DoesSingletonInstanceExist(false))
            {
                SingletonInitializationBehaviour<CharacterRegistry>.instance.Unregister(this);
            }
        }
    }
}
