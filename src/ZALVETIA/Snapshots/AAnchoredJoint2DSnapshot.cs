/*
 * Extends the 2D joint snapshot with the anchor settings that anchored joints share: it records
 * and restores the local anchor, the connected anchor and the flag that auto-configures the
 * connected anchor, all through attributed properties.
 */
using System;
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    public abstract class AAnchoredJoint2DSnapshot : AJoint2DSnapshot
    {
        [NonSerialized] protected AnchoredJoint2D anchoredJ2D;

        public override void BeforeSnapshot()
        {
            base.BeforeSnapshot();

            // Recomputed on every snapshot from the joint the base class resolved; it is null when
            // that joint is not an AnchoredJoint2D.
            anchoredJ2D = joint2d as AnchoredJoint2D;
        }

        [ComponentSnapshot(false)]
        Vector2 Anchor
        {
            get { return anchoredJ2D.anchor; }
            set { anchoredJ2D.anchor = value; }
        }

        [ComponentSnapshot(false)]
        bool AutoConfigureConnectedAnchor
        {
            get { return anchoredJ2D.autoConfigureConnectedAnchor; }
            set { anchoredJ2D.autoConfigureConnectedAnchor = value; }
        }

        [ComponentSnapshot(false)]
        Vector2 ConnectedAnchor
        {
            get { return anchoredJ2D.connectedAnchor; }
            set { anchoredJ2D.connectedAnchor = value; }
        }
    }
}
