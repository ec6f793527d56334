using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace ZALVETIA.Essentials.Font
{
    /// <summary>
    /// Provides an easy way to access a certain font-asset from the project
    /// </summary>
    public class FontAssetRegistry : SingletonInitializationBehaviour<FontAssetRegistry>
    {
        /// <summary>
        /// A list of registered font assets
        /// </summary>
        [SerializeField]
        private List<TMP_FontAsset> fontAssets;

        /// <summary>
        /// Gets a font asset by name.
        /// </summary>
        /// <param name="fontAssetName">the font asset to provide</param>
        /// <returns>the font asset instance, or the first registered font if none matches; null if no registry exists</returns>
        public static TMP_FontAsset GetFontAsset(string fontAssetName)
        {
            if (!DoesSingletonInstanceExist(false))
            {
                Debug.LogError("[FontAssetRegistry] No SingletonInstance exists!");
                return null;
            }

            // Matches the asset name exactly, case-sensitive. A null entry in the list would throw
            // here.
            var fontAsset = instance.fontAssets.FirstOrDefault(x => x.name == fontAssetName);
            if (fontAsset == null)
            {
                Debug.LogError($"[FontAssetRegistry] Font with name {fontAssetName} not found! First font will be returned");
                // Falls back to the first font; an empty list gives null.
                return instance.fontAssets.FirstOrDefault();
            }
            return fontAsset;
        }
    }
}
