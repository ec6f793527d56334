/*
 * Each frame, pushes the inverse flag and wipePosition (0 to 1) into two mask properties on the
 * text's font material, so inspector or animation changes show at once.
 */
using UnityEngine;
using TMPro;

public class ControlTextMask: MonoBehaviour
{
    #region inspector fields
    public bool inverse = false;

    [Range(0,1)]
    public float wipePosition = 0f;
    #endregion

    #region private fields
    Material mat;
    #endregion

    #region unity methods

    private void Awake()
    {
        // Needs a TMP_Text on this object; the shared material is used, so every text sharing it
        // gets the same mask values.
        mat = GetComponent<TMP_Text>().fontSharedMaterial;
    }

    private void Update()
    {
        mat.SetFloat("_MaskInverse", inverse ? 0 : 1);
        mat.SetFloat("_MaskWipeControl", wipePosition);
    }

    #endregion


}
