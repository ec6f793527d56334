/*
 * Mirrors a named render texture binding onto the RawImage on this object. AwakeEx resolves the
 * binding and caches the RawImage. On each service change the image is shown only while the
 * binding is bound, and it receives the binding's texture.
 */
using System.Collections;
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.UI;

public class RenderTextureToRawImageBinder : InitializationBehaviour 
{
  private RawImage rawImage;

  [SerializeField]
  private string renderTextureBindingName;

  [Injected]
  private IBinding<RenderTexture> renderTextureBinding;

  protected override IEnumerable AwakeEx()
  {
    yield return WaitAll
    (
      base.AwakeEx(),
      this.GetService(out renderTextureBinding, renderTextureBindingName)
    );

    rawImage = GetComponent<RawImage>();
  }

  protected override void OnServiceChanged()
  {
    base.OnServiceChanged();
    rawImage.enabled = renderTextureBinding.IsBound;
    rawImage.texture = renderTextureBinding.Data;
  }
}
