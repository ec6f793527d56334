/*
 * Pushes the sprite from a named Sprite binding into the MaskableGraphic on this object whenever
 * the binding changes. It also enables or hides the graphic and picks its colour by whether the
 * binding is bound.
 */
using ZALVETIA.Essentials;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class SpriteToUIImageBinder : InitializationBehaviour
{
    [SerializeField]
    private Color boundColor = Color.white, notBoundColor = Color.white;
    private MaskableGraphic graphic;
    [Injected]
    IBinding<Sprite> spriteBinding;
    [SerializeField]
    private string spriteBindingName;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), this.GetService(out spriteBinding, spriteBindingName));
        graphic = GetComponent<MaskableGraphic>();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // An Image gets the sprite directly. Other graphic types are reached through reflection on
        // a public instance property named "sprite". Types without one keep their sprite but still
        // get the enabled state and colour.
        Image image = graphic as Image;
        if (image != null)
        {
            image.sprite = spriteBinding.Data;
        }
        else
        {
            System.Type graphicType = graphic.GetType();
            PropertyInfo spriteProperty = graphicType.GetProperty("sprite", BindingFlags.Public | BindingFlags.Instance);
            if (spriteProperty != null)
            {
                spriteProperty.SetValue(graphic, spriteBinding.Data);
            }
        }

        // An unbound binding hides the graphic; the colour is set in both states.
        graphic.enabled = spriteBinding.IsBound;
        graphic.color = spriteBinding.IsBound ? boundColor : notBoundColor;
    }
}
