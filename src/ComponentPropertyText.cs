/*
 * Shows a property of an assigned Unity object as text every frame. GetText reads the named
 * instance property, public or not, by reflection and puts its ToString into pattern, so "HP: {0}"
 * with 42 gives "HP: 42".
 */
using System.Reflection;
using UnityEngine;

public class ComponentPropertyText : ZALVETIA.Essentials.UIText
{
  [SerializeField]
  private UnityEngine.Object unityObj;
  [SerializeField]
  private string propertyName = "";
  [SerializeField]
  private string pattern = "{0}";

  void Update()
  {
    UpdateText();
  }

  protected override string GetText()
  {
    if (unityObj == null) return "N/A";
    object retValue = unityObj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic).GetValue(unityObj);
    string strValue = retValue.ToString();
    return pattern.Replace("{0}", strValue);
  }
}
