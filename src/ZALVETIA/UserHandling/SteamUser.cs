/*
 * Supplies the signed-in Steam account as the active user. Initialize waits for SteamManager,
 * builds a User from the Steam id and name, and reports Success or Cancelled on the response,
 * because the async void method itself cannot be awaited by the caller. The avatar is loaded
 * afterwards without blocking, so the User may gain its picture after UserContext has already
 * stored it.
 */
using System;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using Steamworks;
using UnityEngine;

namespace ZALVETIA.UserHandling
{
    public class SteamUser : AUserHandlingImplementation
    {
        public override async void Initialize(Response_User response)
        {
            try
            {
                // Yields repeatedly until SteamManager leaves its pending phase; only then is its
                // State final enough to check.
                while (SteamManager.instance.InitializationPending)
                    await Task.Yield();

                if (SteamManager.instance.State != SystemState.Initialized)
                {
                    response.Result = Essentials.CallResult.Cancelled;
                    Debug.LogError("[SteamUser] SteamManager not initialized.");
                    return;
                }

                response.User = new User(SteamClient.SteamId.ToString(), SteamClient.Name);
                // Fire-and-forget: Success is reported before the avatar arrives, and UserPic is
                // assigned later, which raises the User's change notification.
                RequestAvatar(response.User);

                response.Result = Essentials.CallResult.Success;

            }
            catch (Exception e)
            {
                Debug.LogError($"[SteamUser] Exception in Initialize:\n{e}");
                response.Result = Essentials.CallResult.Cancelled;
            }
        }
        private async void RequestAvatar(User user)
        {
            var avatar = await SteamFriends.GetLargeAvatarAsync(Steamworks.SteamClient.SteamId);
            if (!avatar.HasValue)
                return;

            int width = (int)avatar.Value.Width;
            int height = (int)avatar.Value.Height;
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false, true);
            texture.filterMode = FilterMode.Point;

            // RGBA32 takes 4 bytes per pixel, so a 64-pixel-wide avatar has 256-byte rows.
            FlipOverHorizontalAxis(avatar.Value.Data, width * 4, height);
            texture.LoadRawTextureData(avatar.Value.Data);
            texture.Apply();

            user.UserPic = texture;
        }

        /// <summary>
        /// Reverses row order in place so the buffer's first row ends up last, matching the
        /// bottom-up row order Unity uses for raw texture data.
        /// </summary>
        private void FlipOverHorizontalAxis(byte[] data, int bytesPerRow, int rows)
        {
            try
            {
                var tmp = new byte[bytesPerRow];

                // Swaps row i with row rows-1-i through one row-sized buffer; with 5 rows, rows 0
                // and 4 and rows 1 and 3 swap, and row 2 stays put.
                for (int i = 0; i < rows / 2; i++)
                {
                    Array.Copy(data, i * bytesPerRow, tmp, 0, bytesPerRow);
                    Array.Copy(data, (rows - 1 - i) * bytesPerRow, data, i * bytesPerRow, bytesPerRow);
                    Array.Copy(tmp, 0, data, (rows - 1 - i) * bytesPerRow, bytesPerRow);
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[SteamUser] Exception in FlipOverHorizontalAxis: {e}");
            }
        }
    }
}
