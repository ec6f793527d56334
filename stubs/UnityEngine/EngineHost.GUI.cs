// Stand-in for the engine's OnGUI pass: after LateUpdate each frame, every active, started behaviour
// gets OnGUI once, with the GUI stand-in's record of drawn controls cleared before.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static void SendOnGUI()
        {
            GUI.BeginPass();
            SendToActive("OnGUI", requireStarted: true);
        }
    }
}
