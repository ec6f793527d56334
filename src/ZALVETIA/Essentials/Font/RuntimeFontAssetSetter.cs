using System.Collections;
using TMPro;
using UnityEngine;

namespace ZALVETIA.Essentials.Font
{
    /// <summary>
    /// Sets the font-asset of the attached textmeshpro during runtime
    /// </summary>
    public class RuntimeFontAssetSetter : InitializationBehaviour<TextMeshProUGUI>
    {
        [SerializeField] 
        [HideInInspector] 
        private string fontAssetName = "";

        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();
            // Runs once after awake; an unknown name gets the registry's fallback font, and a
            // missing registry gives null.
            source.font = FontAssetRegistry.GetFontAsset(fontAssetName);
        }
    }
}
