/*
 * Generic base that fills a legacy UI Text from an injected service of type T, looked up by
 * serviceName. Subclasses override GetText to turn the service into a string, and each service
 * change rewrites the text.
 */
using ZALVETIA.Essentials;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITextLegacy<T> : InitializationBehaviour
{
    protected Text uiText;
    [SerializeField]
    private string serviceName;
	[Injected]
	protected T Source;

    /// <summary>
    /// Not an iterator, so the Text component is fetched as soon as AwakeEx is called, before the
    /// returned wait runs.
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        uiText = GetComponent<Text>();
        return WaitAll(base.AwakeEx(), this.GetService(out Source, serviceName));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        UpdateText();
    }

    void UpdateText()
    {
        string text = GetText(Source);
        // Null, which is what the base GetText returns, leaves the current text untouched.
        if (text != null)
        {
            // force redraw
            uiText.text = "";
            uiText.text = StringHelper.Unescape(text);
        }
    }

    protected virtual string GetText(T service)
    {
        return null;
    }
}
