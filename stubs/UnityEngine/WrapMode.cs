// Stand-in for UnityEngine.WrapMode: how a curve continues past its keys (stored as an int by UnitySerializer).
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0
    }
}
