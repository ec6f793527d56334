/*
 * Closes BindingMatchVisibility over int so it can be added as a component.
 */
using UnityEngine;

public class EpisodeSelectedVisibility : BindingMatchVisibility<int>
{

}
