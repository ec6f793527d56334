// Stand-in for UnityEngine.LayerMask: a bit mask of layers held as an int.
namespace UnityEngine
{
    public partial struct LayerMask
    {
        public int value { get; set; }
    }
}
