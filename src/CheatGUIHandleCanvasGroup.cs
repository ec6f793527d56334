/*
 * Holds two inspector-set lists, one of CanvasGroup components and one of Transforms.
 */
using System.Collections.Generic;
using UnityEngine;
using ZALVETIA.Essentials.CheatGui;

public class CheatGUIHandleCanvasGroup : MonoBehaviour
{
    [SerializeField]
    private List<CanvasGroup> canvasGroups = null;

    [SerializeField]
    private List<Transform> deActivateTransforms = null;
}
