/*
 * Renders an int binding as text. With a non-blank wildcardPattern, "{0}" becomes the value, or
 * empty text when unbound; without one, it shows the bare value or empty text.
 */
using ZALVETIA.Essentials;
using UnityEngine;

public class IntBindingValueText : UIText<Binding<int>> 
{
  [SerializeField]
  private string wildcardPattern = "";

  protected override string GetText()
  {
    if (!string.IsNullOrWhiteSpace(wildcardPattern))
    {
      return wildcardPattern.Replace("{0}", Source.IsBound ? Source.Data.ToString() : "");
    }

    if (!Source.IsBound) return "";
    return Source.Data.ToString();
  }
}
