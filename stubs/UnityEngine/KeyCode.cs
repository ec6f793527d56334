// Stand-in for UnityEngine.KeyCode: the keys the game's scripts ask for.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        E = 101,
        Q = 113,
    }
}
