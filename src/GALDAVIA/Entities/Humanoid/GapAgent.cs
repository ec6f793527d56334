using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// The gap a humanoid climbs through: the ledge's collider and the height the gap starts at
    /// (the ledge's top), set by whoever found the gap.
    /// </summary>
    public class GapAgent : MonoBehaviour
    {
        public Collider2D GapCollider { get; set; }

        public float GapMinimum { get; set; }
    }
}
