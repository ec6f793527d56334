/*
 * Closes SetBindingDataButton over Level so it can be added as a component.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class SelectLevelButton : SetBindingDataButton<Level>
{
}
