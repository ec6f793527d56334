/*
 * Callbacks, each given the snapshot id, that run before a snapshot and after a restore.
 */
using System;

namespace ZALVETIA.Snapshots
{
    public interface IComplexComponentSnapshot
    {
        Action<int> BeforeCreateSnapshot { get; }
        Action<int> AfterRestoreSnapshot { get; }
    }
}
