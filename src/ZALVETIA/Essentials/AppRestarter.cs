using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Restarts the game from its first scene, e.g. after the signed-in user changed or a save was
    /// replaced, so nothing keeps state of the old one.
    /// </summary>
    public static class AppRestarter
    {
        /// <summary>
        /// Loads the first scene (build index 0) after delay seconds.
        /// </summary>
        public static async void Restart(float delay = 0f)
        {
            if (delay > 0f)
                await Task.Delay((int)(delay * 1000));
            Debug.Log("[AppRestarter] Restarting the app.");
            SceneManager.LoadScene(0);
        }
    }
}
