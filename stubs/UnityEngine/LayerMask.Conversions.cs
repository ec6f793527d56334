// Stand-in for UnityEngine.LayerMask: the conversions from and to the int mask.
namespace UnityEngine
{
    public partial struct LayerMask
    {
        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
    }
}
