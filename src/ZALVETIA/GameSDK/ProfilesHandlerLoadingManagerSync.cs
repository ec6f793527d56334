using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines;
using ZALVETIA.GameSDK.Profiles;

namespace ZALVETIA.GameSDK
{
	/// <summary>
	/// Holds loading until the profile state has left Unloaded and Loading.
	/// </summary>
	public class ProfilesHandlerLoadingManagerSync : LoadingManagerSyncIniBehaviour
	{
		protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
		{
			// Yields one frame per check; it never ends if the profile never leaves those states.
			while (ProfilesHandler.instance.ProfileState == ProfilesHandler.State.Unloaded || ProfilesHandler.instance.ProfileState == ProfilesHandler.State.Loading)
			{
				yield return null;
			}
		}
	}
}
