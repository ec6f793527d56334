/*
 * Forces the ScrollRect on this object to the serialized normalizedPosition every frame, in edit
 * mode as well because of ExecuteAlways.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class ScrollRectNormalizedValue : MonoBehaviour
{
  [SerializeField]
  private Vector2 normalizedPosition = Vector2.zero;

  private ScrollRect scrollRect;

  private void Awake()
  {
    scrollRect = GetComponent<ScrollRect>();
  }

  void Update()
  {
    if (scrollRect == null) return;
    scrollRect.normalizedPosition = normalizedPosition;
  }
}
