using UnityEngine;

/// <summary>
/// Visibility that compares a level binding.
/// </summary>
public class LevelSelectedVisibility : BindingMatchVisibility<Level>
{

}
