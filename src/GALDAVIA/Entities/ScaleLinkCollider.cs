/*
 * Keeps a capsule collider's width in step with the x scale of its parent. It refits after the
 * bridge link has initialized and each time the link reports a length change.
 */
using System.Collections;
using UnityEngine;
using ZALVETIA.Essentials;
using CS.BridgeGameSDK;
using UnityEngine.Serialization;

namespace GALDAVIA.Entities
{



    [ExecuteAlways]
    public class ScaleLinkCollider : InitializationBehaviour
    {
        [SerializeField]
        CapsuleCollider2D capsuleCollider;
        [SerializeField]
        BridgeLink bridgeLink;

        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();

            // Polls once per frame until the link is initialized.
            while(!bridgeLink.IsInitialized)
                yield return null;

            UpdateLength();
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();

            bridgeLink.LengthChanged += UpdateLength;
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();

            if(bridgeLink != null)
            {
                bridgeLink.LengthChanged -= UpdateLength;
            }
        }

        public void UpdateLength()
        {
            var newScale = transform.parent.lossyScale.x;

            // A zero scale would divide by zero, so the collider is switched off until a later
            // update.
            if(newScale == 0)
            {
                capsuleCollider.enabled = false;
                return;
            }

            var size = capsuleCollider.size;
            var halfHeight = size.y / 2;

            // Local width becomes size.y / s + 1. For example, height 0.2 and scale 4 give (0.2 +
            // 4) / 4 = 1.05, which the parent's scale of 4 turns into 4.2.
            size.x = (1.0f/newScale) * (2 * halfHeight + newScale);
            capsuleCollider.size = size;
            capsuleCollider.enabled = true;
        }
    }
}
