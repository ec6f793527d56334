/*
 * On click, replaces the profile with a fresh initial one, saves it, waits until saving ends and
 * restarts the app.
 */
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.Profiles;

public class DeleteSavegameButton : CSButton
{
    private bool deleting = false;

    protected override void OnClicked()
    {
        DeleteSavegame();
    }

    private async void DeleteSavegame()
    {
        // Drops repeat clicks while a reset runs; finally clears the flag even if a step throws.
        if (deleting)
            return;

        try
        {
            deleting = true;
            ProfilesHandler.instance.CreateInitialProfile();
            ProfilesHandler.instance.SaveProfile();

            // Yields between checks until the save finishes, so the restart does not cut it short.
            while (ProfilesHandler.instance.ProfileState == ProfilesHandler.State.Saving)
                await Task.Yield();

            AppRestarter.Restart(0f);
        }
        finally
        {
            deleting = false;
        }
    }
}
