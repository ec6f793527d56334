/*
 * Hierarchy-window selection and expansion helpers, taking child-index paths from a root, selected
 * assets or single objects. Each is Conditional on UNITY_EDITOR, so calls to them, including
 * evaluation of their arguments, are dropped from builds where that symbol is not defined.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class HierarchyWindowSelectionAndExpansion
{
	[Conditional( "UNITY_EDITOR" )]
	public static void StoreSelectionAndExpansionOfHierarchyWindow( List<List<int>> selectedGameObjectsChildIndices, List<Object> selectedAssets, List<List<int>> expandedGameObjectsChildIndices )
	{

	}

	[Conditional( "UNITY_EDITOR" )]
	public static void RestoreSelectionAndExpansionInHierarchyWindow( List<List<int>> selectedGameObjectsChildIndices, List<Object> selectedAssets, List<List<int>> expandedGameObjectsChildIndices )
	{ }

	[Conditional( "UNITY_EDITOR" )]
	public static void ExpandObjectsInHierarchyWindow( GameObject root, List<List<int>> gameObjectSequences )
	{ }

	[Conditional( "UNITY_EDITOR" )]
	public static void ExpandObjectInHierarchyWindow( GameObject gameObject )
	{ }
}
