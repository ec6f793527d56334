/*
 * Lets several components switch a UI element's interactability off independently. Each disabling
 * caller is kept in a list, and the element is interactable only while that list is empty. A
 * Selectable on the object is preferred, and a CanvasGroup is used only when there is none.
 */
using System.Collections.Generic;
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.UI;

public class InteractabilityHandler : MonoBehaviour 
{
  Selectable selectable;
  CanvasGroup canvasGroup;
  private List<Component> interactabilityDisabler = new List<Component>();

  void Awake()
  {
    selectable = GetComponent<Selectable>();
    
    if (selectable == null)
    {
      canvasGroup = GetComponent<CanvasGroup>();
      if (canvasGroup == null)
        enabled = false;
    }
  }


  public void SetInteractable(Component component, bool interactable)
  {
    if (!interactable)
    {
      interactabilityDisabler.AddDistinct(component);
    }
    else
    {
      // Remove drops one entry. So if A and B have both disabled the element, re-enabling A leaves
      // it non-interactable until B re-enables as well.
      interactabilityDisabler.Remove(component);
    }

    if (selectable != null)
    {
      selectable.interactable = interactabilityDisabler.Count == 0;
      return;
    }

    // Neither a Selectable nor a CanvasGroup: Awake disabled the handler and there is nothing to set.
    if (canvasGroup != null)
      canvasGroup.interactable = interactabilityDisabler.Count == 0;
  }
}
