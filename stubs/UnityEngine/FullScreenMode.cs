// Stand-in for UnityEngine.FullScreenMode: the window modes of a desktop player.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }
}
