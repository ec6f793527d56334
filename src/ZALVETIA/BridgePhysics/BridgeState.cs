/*
 * Per-link connection data by joint index and material type, and a per-joint static flag.
 */
using Unity.Collections;
using Unity.Mathematics;

namespace ZALVETIA.BridgePhysics
{
    public struct BridgeLink
    {
        public float originalLength;
        public int jointFrom;
        public int jointTo;
        public int linkType;
    }

    public struct BridgeJointProperties
    {
        public bool isStatic;
    }
}
