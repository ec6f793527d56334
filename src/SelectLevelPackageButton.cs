/*
 * Closes SetBindingDataButton over int so it can be added as a component.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class SelectLevelPackageButton : SetBindingDataButton<int>
{
}
