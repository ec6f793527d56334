/*
 * MonoBehaviour base for snapshot components, with an empty overridable BeforeSnapshot.
 */
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    public abstract class ASnapshotComponent : MonoBehaviour, ISnapshotComponent
    {
        public virtual void BeforeSnapshot()
        {
        }
    }
}
