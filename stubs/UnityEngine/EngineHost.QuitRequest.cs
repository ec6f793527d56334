// Stand-in for the player's view of Application.Quit: whether the game has asked to quit (Run ends
// on it), for the host to read without ending the loop.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static bool QuitRequested => Application.QuitRequested;
    }
}
