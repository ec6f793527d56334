using UnityEngine;

/// <summary>
/// Sets an int binding to a level package.
/// </summary>
public class SelectLevelPackageButton : SetBindingDataButton<int>
{
}
